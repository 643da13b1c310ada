using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace SchoolApp.Models
{
    /// <summary>
    /// One post on the class wall, with its attachments and reactions. ReactionType is the icon of
    /// the reaction most users chose; ReationsTotalIndex is the total of reactions, null when none.
    /// </summary>
    public class ClassMessage : Base.ViewModels.BaseEntityModel
    {
        public int Id { get; set; }

        private string _Message;
        public string Message
        {
            get { return _Message; }
            set { SetField(ref _Message, value); }
        }

        public string Header { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Display text of the post time, e.g. "05.09.2024 | 08:30".
        /// </summary>
        public string CreatedDate { get; set; }

        public string User { get; set; }

        public List<Avatar> Avatar { get; set; }

        private bool _IsPublished;
        public bool IsPublished
        {
            get { return _IsPublished; }
            set { SetField(ref _IsPublished, value); }
        }

        public bool IsLesson { get; set; }

        public bool IsEditable { get; set; }

        public bool IsDeleteAllowed { get; set; }

        private AttachmentsModel _Attachments;
        public AttachmentsModel Attachments
        {
            get { return _Attachments; }
            set { SetField(ref _Attachments, value); }
        }

        private bool _IsDetailVisible;
        public bool IsDetailVisible
        {
            get { return _IsDetailVisible; }
            set { SetField(ref _IsDetailVisible, value); }
        }

        public bool HasReactions { get; set; }

        public List<MessageReaction> Reactions { get; set; }

        private string _ReactionType;
        public string ReactionType
        {
            get { return _ReactionType; }
            set { SetField(ref _ReactionType, value); }
        }

        private int? _ReationsTotalIndex;
        public int? ReationsTotalIndex
        {
            get { return _ReationsTotalIndex; }
            set { SetField(ref _ReationsTotalIndex, value); }
        }

        /// <summary>
        /// One star column per reaction, for the reaction bar.
        /// </summary>
        public ColumnDefinitionCollection ColumnDefinitions { get; set; }
    }
}

/*
 * Bindable reaction on a message. It holds the message and reaction ids, a name, a count, an
 * index, an IsMyReaction flag, a list of user names and a completion callback.
 */
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class MessageReaction : BaseEntityModel
    {
        private int _MessageID;

        public int MessageID
        {
            get { return _MessageID; }
            set { SetField(ref _MessageID, value); }
        }

        private int _ReactionID;

        public int ReactionID
        {
            get { return _ReactionID; }
            set { SetField(ref _ReactionID, value); }
        }

        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        /// <summary>
        /// Stored independently of UserList, so the count and the number of listed users can
        /// differ.
        /// </summary>
        private int _Count;

        public int Count
        {
            get { return _Count; }
            set { SetField(ref _Count, value); }
        }

        private int _Index;

        public int Index
        {
            get { return _Index; }
            set { SetField(ref _Index, value); }
        }

        private bool _IsMyReaction;

        public bool IsMyReaction
        {
            get { return _IsMyReaction; }
            set { SetField(ref _IsMyReaction, value); }
        }

        /// <summary>
        /// UserList and OnCompleted are plain auto-properties outside SetField; OnCompleted is only
        /// stored here and never invoked by this class.
        /// </summary>
        public List<string> UserList { get; set; }

        public Action OnCompleted { get; set; }
    }
}

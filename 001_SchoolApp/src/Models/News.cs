/*
 * Holds one news item for display: its title and message, creation and relevant dates, image URL,
 * target class, audience and pinning flags, plus a view model reference, an image list and a
 * layout margin. Every property except Model, AllImages and Margin writes through the base class's
 * SetField. No property here is computed from another, so whoever fills the object must set
 * related values together.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.News;
using SchoolApp.Base.Page;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Models
{
    public class News : BaseEntityModel
    {
        /// <summary>
        /// Model, AllImages and Margin are plain auto-properties that skip SetField, so assigning
        /// them does not take the SetField path the other properties use.
        /// </summary>
        public NewsViewModel Model { get; set; }
        public List<FileStorageModel> AllImages { get; set; }
        public Thickness Margin { get; set; }

        private int _Id;
        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value); }
        }
        private string _Message;
        public string Message
        {
            get { return _Message; }
            set { SetField(ref _Message, value); }
        }
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { SetField(ref _Title, value); }
        }
        private DateTime _CreatedDate;
        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
            set { SetField(ref _CreatedDate, value); }
        }
        private string _ImageURL;
        public string ImageURL
        {
            get { return _ImageURL; }
            set { SetField(ref _ImageURL, value); }
        }
        private bool _IsNew;
        public bool IsNew
        {
            get { return _IsNew; }
            set { SetField(ref _IsNew, value); }
        }
        private int _ClassId;
        public int ClassId
        {
            get { return _ClassId; }
            set { SetField(ref _ClassId, value); }
        }
        /// <summary>
        /// Stored text set separately from CreatedDate; nothing in this class formats CreatedDate
        /// into it, so the two can differ.
        /// </summary>
        private string _CreatedDateString;
        public string CreatedDateString
        {
            get { return _CreatedDateString; }
            set { SetField(ref _CreatedDateString, value); }
        }
        /// <summary>
        /// Class and ClassId are independent fields; setting one does not update or check the
        /// other.
        /// </summary>
        private Class _Class;
        public Class Class
        {
            get { return _Class; }
            set { SetField(ref _Class, value); }
        }
        /// <summary>
        /// IsForParents, IsForPupils and IsForTeachers are separate flags; any combination,
        /// including all false, is accepted here.
        /// </summary>
        private bool _IsForParents;
        public bool IsForParents
        {
            get { return _IsForParents; }
            set { SetField(ref _IsForParents, value); }
        }
        private bool _IsForPupils;
        public bool IsForPupils
        {
            get { return _IsForPupils; }
            set { SetField(ref _IsForPupils, value); }
        }
        private bool _IsForTeachers;
        public bool IsForTeachers
        {
            get { return _IsForTeachers; }
            set { SetField(ref _IsForTeachers, value); }
        }

        /// <summary>
        /// Kept apart from IsForTeachers; changing one does not change the other.
        /// </summary>
        private bool _IsForTeachersVisible;
        public bool IsForTeachersVisible
        {
            get { return _IsForTeachersVisible; }
            set { SetField(ref _IsForTeachersVisible, value); }
        }
        private DateTime _RelevantDate;
        public DateTime RelevantDate
        {
            get { return _RelevantDate; }
            set { SetField(ref _RelevantDate, value); }
        }
        private bool _IsFixed;
        public bool IsFixed
        {
            get { return _IsFixed; }
            set { SetField(ref _IsFixed, value); }
        }
    }
}

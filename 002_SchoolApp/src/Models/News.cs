/*
 * Describes a news post with an Id, title, message and creation date, tied to a class both by
 * ClassId and by a Class object. None of its properties is validated.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.ViewModels.Menu.ViewManager;
using SchoolApp.Base.ViewModels.Menu.ViewManager.Modes;
using SchoolApp.Base.Controls.SearchbarView;
using SchoolApp.Base.Rest.GenericOfJsonResult;
using SchoolApp.Shared.Models;
using System;

namespace SchoolApp.Models
{
    public class News : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }


        private string _Message;
        public string Message { get { return _Message; } set { SetField(ref _Message, value); } }

        private string _Title;
        public string Title { get { return _Title; } set { SetField(ref _Title, value); } }

        private DateTime _CreatedDate;
        public DateTime CreatedDate { get { return _CreatedDate; } set { SetField(ref _CreatedDate, value); } }
       
        /// <summary>
        /// ClassId is non-nullable, so it reads as zero until set, and it is stored apart from the
        /// Class object below.
        /// </summary>
        private int _ClassId;
        public int ClassId { get { return _ClassId; } set { SetField(ref _ClassId, value); } }

        /// <summary>
        /// CreatedDateString is a separate field from CreatedDate; the class does not derive the
        /// text from the date, so setting one leaves the other as it was.
        /// </summary>
        private string _CreatedDateString;
        public string CreatedDateString { get { return _CreatedDateString; } set { SetField(ref _CreatedDateString, value); } }

        private Class _Class;
        public Class Class { get { return _Class; } set { SetField(ref _Class, value); } }
    }
}

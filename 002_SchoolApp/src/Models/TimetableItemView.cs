/*
 * Flattens a timetable entry to plain values: the teacher as a full-name string, the item name,
 * and an attendance flag and mark that may be null.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.ViewModels.Menu.ViewManager;
using SchoolApp.Base.ViewModels.Menu.ViewManager.Modes;
using SchoolApp.Base.Controls.SearchbarView;
using SchoolApp.Base.Rest.GenericOfJsonResult;
using SchoolApp.Shared.Models;
using System;
using Xamarin.Forms;

namespace SchoolApp.Models
{
    public class TimetableItemView : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }

        private TimetableType _Type;
        public TimetableType Type { get { return _Type; } set { SetField(ref _Type, value); } }

        private string _Topic;
        public string Topic { get { return _Topic; } set { SetField(ref _Topic, value); } }

        private string _Notes;
        public string Notes { get { return _Notes; } set { SetField(ref _Notes, value); } }

        /// <summary>
        /// TeacherFullName is a string rather than an id or Teacher object.
        /// </summary>
        private string _TeacherFullName;
        public string TeacherFullName { get { return _TeacherFullName; } set { SetField(ref _TeacherFullName, value); } }

        private string _ItemName;
        public string ItemName { get { return _ItemName; } set { SetField(ref _ItemName, value); } }

        /// <summary>
        /// IsPresent and Mark are nullable here, unlike the non-nullable pair in
        /// TimetableItemPupil, so a missing attendance or mark stays null instead of reading as
        /// false or zero.
        /// </summary>
        private bool? _IsPresent;
        public bool? IsPresent { get { return _IsPresent; } set { SetField(ref _IsPresent, value); } }

        private decimal? _Mark;
        public decimal? Mark { get { return _Mark; } set { SetField(ref _Mark, value); } }

    }
}

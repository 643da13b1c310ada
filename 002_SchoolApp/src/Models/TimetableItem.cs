/*
 * Records a dated timetable entry of a given TimetableType with a topic, notes, an optional
 * teacher and the pupils attached to it. Each pupil is a TimetableItemPupil carrying attendance
 * and a mark.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.ViewModels.Menu.ViewManager;
using SchoolApp.Base.ViewModels.Menu.ViewManager.Modes;
using SchoolApp.Base.Controls.SearchbarView;
using SchoolApp.Base.Rest.GenericOfJsonResult;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class TimetableItem : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }

        private TimetableType _Type;
        public TimetableType Type { get { return _Type; } set { SetField(ref _Type, value); } }

        /// <summary>
        /// Date is a non-nullable DateTime under a NotEmpty check, so an unset value is
        /// DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _Date;
        [Validation(Base.ViewModels.ValidationType.NotEmpty, "Дата")]
        public DateTime Date { get { return _Date; } set { SetField(ref _Date, value); } }

        private string _Topic;
        public string Topic { get { return _Topic; } set { SetField(ref _Topic, value); } }

        private string _Notes;
        public string Notes { get { return _Notes; } set { SetField(ref _Notes, value); } }

        /// <summary>
        /// TeacherId is nullable and kept apart from the Teacher object; setting one does not set
        /// the other.
        /// </summary>
        private int? _TeacherId;
        public int? TeacherId { get { return _TeacherId; } set { SetField(ref _TeacherId, value); } }

        private Teacher _Teacher;
        public Teacher Teacher { get { return _Teacher; } set { SetField(ref _Teacher, value); } }

        private List<TimetableItemPupil> _Pupils;
        public List<TimetableItemPupil> Pupils { get { return _Pupils; } set { SetField(ref _Pupils, value); } }

        /// <summary>
        /// ItemName has no check and no link to any id in this class.
        /// </summary>
        private string _ItemName;
        public string ItemName { get { return _ItemName; } set { SetField(ref _ItemName, value); } }

    }
}

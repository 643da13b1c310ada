/*
 * Holds an activity slot for a class: a name, start and end times on a day of the week, a date
 * period, and links to a class, an optional classroom and an activity type. Each property writes
 * its backing field through the inherited SetField. Each Validation attribute pairs a validation
 * type with a label string.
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
    public class ActivityTimetable : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }
                
        private string _Name;
        [Validation(Base.ViewModels.ValidationType.NotEmpty, "Ім'я")]
        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }


        /// <summary>
        /// StartTime and EndTime, like StartPeriod and EndPeriod below, are tagged as a start/end
        /// pair under one shared label, but nothing in this class compares the two values.
        /// </summary>
        private TimeSpan _StartTime;
        [Validation(Base.ViewModels.ValidationType.TimePeriodStart, "Час")]
        public TimeSpan StartTime { get { return _StartTime; } set { SetField(ref _StartTime, value); } }

        private TimeSpan _EndTime;
        [Validation(Base.ViewModels.ValidationType.TimePeriodEnd, "Час")]
        public TimeSpan EndTime { get { return _EndTime; } set { SetField(ref _EndTime, value); } }

        /// <summary>
        /// DayOfWeek is a plain int with no attribute or range check, so any integer is stored as
        /// given.
        /// </summary>
        private int _DayOfWeek;
        public int DayOfWeek { get { return _DayOfWeek; } set { SetField(ref _DayOfWeek, value); } }

        private DateTime _StartPeriod;
        [Validation(Base.ViewModels.ValidationType.DatePeriodStart, "Період")]
        public DateTime StartPeriod { get { return _StartPeriod; } set { SetField(ref _StartPeriod, value); } }

        private DateTime _EndPeriod;
        [Validation(Base.ViewModels.ValidationType.DatePeriodEnd, "Період")]
        public DateTime EndPeriod { get { return _EndPeriod; } set { SetField(ref _EndPeriod, value); } }

        /// <summary>
        /// ClassId is a non-nullable int checked as NotEmptyEntity, while ClassRoomId below is
        /// nullable and unchecked, so a slot can have no classroom.
        /// </summary>
        private int _ClassId;
        [Validation(Base.ViewModels.ValidationType.NotEmptyEntity, "Клас")]
        public int ClassId { get { return _ClassId; } set { SetField(ref _ClassId, value); } }

        private int? _ClassRoomId;
       public int? ClassRoomId { get { return _ClassRoomId; } set { SetField(ref _ClassRoomId, value); } }

        /// <summary>
        /// The id and the ActivityType object are stored apart: only the object is checked as
        /// NotEmptyEntity, and setting one leaves the other unchanged.
        /// </summary>
        private int _ActivityTypeId;
        public int ActivityTypeId { get { return _ActivityTypeId; } set { SetField(ref _ActivityTypeId, value); } }

        private ClassRoom _ClassRoom;
        public ClassRoom ClassRoom { get { return _ClassRoom; } set { SetField(ref _ClassRoom, value); } }

        /// <summary>
        /// The setter passes an explicit property name to SetField, so the change notification
        /// carries that name, which is "ActivityType".
        /// </summary>
        private ActivityType _ActivityType;
        [Validation(Base.ViewModels.ValidationType.NotEmptyEntity, "Діяльність")]
        public ActivityType ActivityType { get { return _ActivityType; } set { SetField(ref _ActivityType, value , "ActivityType"); } }

    }
}

/*
 * Holds a meal slot for a class: start and end times, a day of the week, a date period and the
 * meal group served. It follows the same layout as the lesson and activity slots, but has no
 * classroom.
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
    public class MealTimetable : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }


        /// <summary>
        /// StartTime and EndTime, and StartPeriod and EndPeriod below, are tagged as start/end
        /// pairs, but no comparison happens in this class.
        /// </summary>
        private TimeSpan _StartTime;
        [Validation(Base.ViewModels.ValidationType.TimePeriodStart, "Час")]
        public TimeSpan StartTime { get { return _StartTime; } set { SetField(ref _StartTime, value); } }

        private TimeSpan _EndTime;
        [Validation(Base.ViewModels.ValidationType.TimePeriodEnd, "Час")]
        public TimeSpan EndTime { get { return _EndTime; } set { SetField(ref _EndTime, value); } }

        /// <summary>
        /// DayOfWeek is an int with no range check, so any value is stored as given.
        /// </summary>
        private int _DayOfWeek;
        public int DayOfWeek { get { return _DayOfWeek; } set { SetField(ref _DayOfWeek, value); } }

        private DateTime _StartPeriod;
        [Validation(Base.ViewModels.ValidationType.DatePeriodStart, "Період")]
        public DateTime StartPeriod { get { return _StartPeriod; } set { SetField(ref _StartPeriod, value); } }

        private DateTime _EndPeriod;
        [Validation(Base.ViewModels.ValidationType.DatePeriodEnd, "Період")]
        public DateTime EndPeriod { get { return _EndPeriod; } set { SetField(ref _EndPeriod, value); } }

        private int _ClassId;
        [Validation(Base.ViewModels.ValidationType.NotEmptyEntity, "Клас")]
        public int ClassId { get { return _ClassId; } set { SetField(ref _ClassId, value); } }

        /// <summary>
        /// MealGroupId is unchecked; validation targets the MealGroup object, and the class does
        /// not derive one from the other.
        /// </summary>
        private int _MealGroupId;
        public int MealGroupId { get { return _MealGroupId; } set { SetField(ref _MealGroupId, value); } }

        private MealGroup _MealGroup;
        [Validation(Base.ViewModels.ValidationType.NotEmptyEntity, "Харчування")]
        public MealGroup MealGroup { get { return _MealGroup; } set { SetField(ref _MealGroup, value); } }

    }
}

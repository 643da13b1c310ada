/*
 * Bindable timetable entry that ties a class and a meal group to a time window. StartTime and
 * EndTime give the time of day, DayOfWeek gives the day, and StartPeriod with EndPeriod give the
 * date range. The group appears both as MealGroupId and as a MealGroup object, set independently.
 * No property checks its range or ordering.
 */
using System;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class MealTimetable : BaseEntityModel
    {
        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value); }
        }

        private int _Id;

        /// <summary>
        /// TimeSpan time of day; nothing here requires StartTime to come before EndTime.
        /// </summary>
        public TimeSpan StartTime
        {
            get { return _StartTime; }
            set { SetField(ref _StartTime, value); }
        }

        private TimeSpan _StartTime;

        public TimeSpan EndTime
        {
            get { return _EndTime; }
            set { SetField(ref _EndTime, value); }
        }

        private TimeSpan _EndTime;

        /// <summary>
        /// Stored as an int, not System.DayOfWeek, and this class does not define which numbering
        /// applies.
        /// </summary>
        public int DayOfWeek
        {
            get { return _DayOfWeek; }
            set { SetField(ref _DayOfWeek, value); }
        }

        private int _DayOfWeek;

        public DateTime StartPeriod
        {
            get { return _StartPeriod; }
            set { SetField(ref _StartPeriod, value); }
        }

        private DateTime _StartPeriod;

        public DateTime EndPeriod
        {
            get { return _EndPeriod; }
            set { SetField(ref _EndPeriod, value); }
        }

        private DateTime _EndPeriod;

        public int ClassId
        {
            get { return _ClassId; }
            set { SetField(ref _ClassId, value); }
        }

        private int _ClassId;

        public int MealGroupId
        {
            get { return _MealGroupId; }
            set { SetField(ref _MealGroupId, value); }
        }

        private int _MealGroupId;

        /// <summary>
        /// Kept in a separate field from MealGroupId, so it can be null or point to a different id
        /// while MealGroupId is set.
        /// </summary>
        public MealGroup MealGroup
        {
            get { return _MealGroup; }
            set { SetField(ref _MealGroup, value); }
        }

        private MealGroup _MealGroup;
    }
}

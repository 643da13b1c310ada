/*
 * Holds one weekly workshop time slot: day of week, start and end times, a date period, the
 * workshop ID and pupil IDs. Setting StartTime, EndTime or DayOfWeek rebuilds TimeString, the
 * display text, so it follows those three values. Validate comes from BaseEntityModel.
 */
namespace SchoolApp.Models
{
    using SchoolApp.Base.Helpers;
    using SchoolApp.Base.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class WorkshopTime : BaseEntityModel
    {
        private int _Id;
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                SetField(ref _Id, value);

            }
        }

        private TimeSpan _StartTime;
        public TimeSpan StartTime
        {
            get { return _StartTime; }
            set
            {
                SetField(ref _StartTime, value);
                UpdateTimeString();
            }
        }

        private TimeSpan _EndTime;
        public TimeSpan EndTime
        {
            get { return _EndTime; }
            set
            {
                SetField(ref _EndTime, value);
                UpdateTimeString();
            }
        }

        /// <summary>
        /// Matched against the Id of the entries from DatetimeHelper.GetDayOfWeeks to find the day
        /// name.
        /// </summary>
        private int _DayOfWeek;
        public int DayOfWeek
        {
            get { return _DayOfWeek; }
            set
            {
                SetField(ref _DayOfWeek, value);
                UpdateTimeString();
            }
        }

        /// <summary>
        /// StartPeriod and EndPeriod are plain dates; changing them leaves TimeString as it is.
        /// </summary>
        private DateTime _StartPeriod;
        public DateTime StartPeriod
        {
            get { return _StartPeriod; }
            set
            {
                SetField(ref _StartPeriod, value);

            }
        }

        private DateTime _EndPeriod;
        public DateTime EndPeriod
        {
            get { return _EndPeriod; }
            set
            {
                SetField(ref _EndPeriod, value);
            }
        }

        private int _WorkshopId;
        public int WorkshopId
        {
            get { return _WorkshopId; }
            set
            {
                SetField(ref _WorkshopId, value);

            }
        }

        private List<int> _PupilIds;
        public List<int> PupilIds
        {
            get { return _PupilIds; }
            set
            {
                SetField(ref _PupilIds, value);

            }
        }

        /// <summary>
        /// Kept apart from DayOfWeek: setting it changes neither DayOfWeek nor TimeString.
        /// </summary>
        private DayOfWeekModel _DayOfWeekModel;
        public DayOfWeekModel DayOfWeekModel
        {
            get { return _DayOfWeekModel; }
            set
            {
                SetField(ref _DayOfWeekModel, value);

            }
        }

        /// <summary>
        /// Each setter calls this after storing its value, so the text uses the new value. When
        /// DayOfWeek matches no entry, the name is null, interpolates as empty, and the text starts
        /// with a space.
        /// </summary>
        private void UpdateTimeString()
        {
            string dayStr = DatetimeHelper.GetDayOfWeeks().FirstOrDefault(x => x.Id == DayOfWeek)?.Name;
            TimeString = $"{dayStr} {StartTime.ToTimeString()} - {EndTime.ToTimeString()}";
        }

        private string _TimeString;
        public string TimeString
        {
            get
            {
                return _TimeString;
            }
            // Normally set by UpdateTimeString; a value set here is replaced at the next change of
            // day, start or end.
            set
            {
                SetField(ref _TimeString, value);
            }
        }
    }
}

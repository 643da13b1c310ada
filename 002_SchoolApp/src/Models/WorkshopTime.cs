/*
 * Weekly workshop slot with a day of week, start and end times, a date period, the workshop and
 * its pupils. BaseEntityModel.Validate requires the start time before the end time and the period
 * start not after its end. It also requires WorkshopId above 0 and a non-null DayOfWeekModel.
 * Changing StartTime, EndTime or DayOfWeek rebuilds the display TimeString.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Helpers;
using System.Linq;

namespace SchoolApp.Models
{
	public class WorkshopTime : BaseEntityModel
	{
		
		#region Properties
		
		private int _Id;
		public int Id
		{
			get { return _Id; }
			set { SetField(ref _Id, value); }
		}
		
		private TimeSpan _StartTime;
		[Validation(ValidationType.TimePeriodStart, "Час")]
		public TimeSpan StartTime
		{
			get { return _StartTime; }
			set 
			{
                SetField(ref _StartTime, value);
                // Runs after the field is stored, so TimeString uses the new StartTime;
                // TimeString's own setter raises its change.
                UpdateTimeString();
			}
		}
		
		private TimeSpan _EndTime;
		[Validation(ValidationType.TimePeriodEnd, "Час")]
		public TimeSpan EndTime
		{
			get { return _EndTime; }
			set 
			{
                SetField(ref _EndTime, value);
                UpdateTimeString();
			}
		}
		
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
		
		private DateTime _StartPeriod;
		[Validation(ValidationType.DatePeriodStart, "Період")]
		public DateTime StartPeriod
		{
			get { return _StartPeriod; }
			set { SetField(ref _StartPeriod, value); }
		}
		
		private DateTime _EndPeriod;
		[Validation(ValidationType.DatePeriodEnd, "Період")]
		public DateTime EndPeriod
		{
			get { return _EndPeriod; }
			set { SetField(ref _EndPeriod, value); }
		}
		
		private int _WorkshopId;
		[Validation(ValidationType.NotEmptyEntity, "Гурток")]
		public int WorkshopId
		{
			get { return _WorkshopId; }
			set { SetField(ref _WorkshopId, value); }
		}
		
		private List<int> _PupilIds;
		public List<int> PupilIds
		{
			get { return _PupilIds; }
			set { SetField(ref _PupilIds, value); }
		}


		private DayOfWeekModel _DayOfWeekModel;
		/// <summary>
		/// Any non-null object passes NotEmptyEntity, since only int values are compared with 0. It
		/// is separate from DayOfWeek, and setting it changes neither DayOfWeek nor TimeString.
		/// </summary>
		[Validation(ValidationType.NotEmptyEntity, "День тижня")]
		public DayOfWeekModel DayOfWeekModel
		{
			get { return _DayOfWeekModel; }
			set { SetField(ref _DayOfWeekModel, value); }
		}

        private void UpdateTimeString()
        {
            // A DayOfWeek id not found in GetDayOfWeeks gives null, which the interpolation
            // renders as empty, so TimeString then starts with a space.
            var dayOfWeek = DatetimeHelper.GetDayOfWeeks().FirstOrDefault(x => x.Id == DayOfWeek)?.Name;
            TimeString = $"{dayOfWeek} {DatetimeHelper.ToTimeString(StartTime)} - {DatetimeHelper.ToTimeString(EndTime)}";
        }

        private string _TimeString;
        public string TimeString
        {
            get { return _TimeString; }
            set { SetField(ref _TimeString, value); }
        }

        #endregion Properties
		
	}
}

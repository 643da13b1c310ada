/*
 * Timetable entry for a class on a date, with start and end times and display details. No property
 * carries ValidationAttribute, so BaseEntityModel.Validate always succeeds for it. StartTimeString
 * and EndTimeString are formatted on each read by DatetimeHelper.ToTimeString. They raise no
 * notifications of their own, so a binding refreshes them only when something raises their names.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;
using Xamarin.Forms;


namespace SchoolApp.Models
{
	public class Timetable : BaseEntityModel
	{
		
		#region Properties
		
		private int _Id;
		public int Id
		{
			get { return _Id; }
			set { SetField(ref _Id, value); }
		}
		
		private TimeSpan _StartTime;
		public TimeSpan StartTime
		{
			get { return _StartTime; }
			set { SetField(ref _StartTime, value); }
		}

		public string StartTimeString
		{
		    get { return SchoolApp.Base.Helpers.DatetimeHelper.ToTimeString(StartTime); }
		}

		private TimeSpan _EndTime;
		public TimeSpan EndTime
		{
			get { return _EndTime; }
			set { SetField(ref _EndTime, value); }
		}

		public string EndTimeString
		{
		    get { return SchoolApp.Base.Helpers.DatetimeHelper.ToTimeString(EndTime); }
		}

		private DateTime _Date;
		public DateTime Date
		{
			get { return _Date; }
			set { SetField(ref _Date, value); }
		}
		
		private int _ClassId;
		public int ClassId
		{
			get { return _ClassId; }
			set { SetField(ref _ClassId, value); }
		}
		
		private string _Name;
		public string Name
		{
			get { return _Name; }
			set { SetField(ref _Name, value); }
		}
		
		private string _Place;
		public string Place
		{
			get { return _Place; }
			set { SetField(ref _Place, value); }
		}
		
		/// <summary>
		/// An auto-property, so unlike the others, setting it raises no PropertyChanged and does
		/// not trigger change tracking.
		/// </summary>
		public SchoolApp.Shared.Models.TimetableType TimetableType { get; set; }
		
		private bool _IsHidden;
		public bool IsHidden
		{
			get { return _IsHidden; }
			set { SetField(ref _IsHidden, value); }
		}
		
		private List<TimetableIcon> _Icons;
		public List<TimetableIcon> Icons
		{
			get { return _Icons; }
			set { SetField(ref _Icons, value); }
		}


		#endregion Properties
		
	}
}

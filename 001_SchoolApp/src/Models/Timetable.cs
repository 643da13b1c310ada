/*
 * Holds one timetable slot for display: its times, date, class, name, topic, teacher, place, type,
 * icons, background image and a set of flags. The start and end are TimeSpan values kept apart
 * from the DateTime Date, and StartTimeString and EndTimeString format them through
 * DatetimeHelper.ToTimeString on each read. Every member except TimetableType and the two string
 * views goes through SetField with its own name.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SchoolApp.Models
{
    public class Timetable : BaseEntityModel
    {
        private int _Id;
        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value, nameof(Id)); }
        }

     

        private TimeSpan _StartTime;
        public TimeSpan StartTime
        {
            get { return _StartTime; }
            set { SetField(ref _StartTime, value, nameof(StartTime)); }
        }

        /// <summary>
        /// Computed on every read and has no field. The StartTime setter passes only
        /// nameof(StartTime) to SetField, so this string is not named in that call.
        /// </summary>
        public string StartTimeString
        {
            get { return DatetimeHelper.ToTimeString(StartTime); }
        }

        
        private TimeSpan _EndTime;
        public TimeSpan EndTime
        {
            get { return _EndTime; }
            set { SetField(ref _EndTime, value, nameof(EndTime)); }
        }

        /// <summary>
        /// Like StartTimeString, this is formatted from EndTime on each read.
        /// </summary>
        public string EndTimeString
        {
            get { return DatetimeHelper.ToTimeString(EndTime); }
        }

        /// <summary>
        /// Duration is a free string set by the caller; nothing here derives it from StartTime and
        /// EndTime.
        /// </summary>
        private string _Duration;
        public string Duration
        {
            get { return _Duration; }
            set { SetField(ref _Duration, value, nameof(Duration)); }
        }

        /// <summary>
        /// Nothing in this class combines Date with StartTime or EndTime into one moment.
        /// </summary>
        private DateTime _Date;
        public DateTime Date
        {
            get { return _Date; }
            set { SetField(ref _Date, value, nameof(Date)); }
        }

        private int _ClassId;
        public int ClassId
        {
            get { return _ClassId; }
            set { SetField(ref _ClassId, value, nameof(ClassId)); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value, nameof(Name)); }
        }

        private string _Topic;
        /// <summary>
        /// Description of the timetable item
        /// </summary>
        public string Topic
        {
            get { return _Topic; }
            set { SetField(ref _Topic, value, nameof(Topic)); }
        }

        /// <summary>
        /// Teacher here is a plain display string, not a teacher object.
        /// </summary>
        private string _Teacher;
        public string Teacher
        {
            get { return _Teacher; }
            set { SetField(ref _Teacher, value, nameof(Teacher)); }
        }

        private string _Place;
        public string Place
        {
            get { return _Place; }
            set { SetField(ref _Place, value, nameof(Place)); }
        }

        /// <summary>
        /// Auto-property, so setting it makes no SetField call.
        /// </summary>
        public TimetableType TimetableType { get; set; }

        private bool _IsHidden;
        public bool IsHidden
        {
            get { return _IsHidden; }
            set { SetField(ref _IsHidden, value, nameof(IsHidden)); }
        }

        private bool _IsCamp;
        /// <summary>
        /// Logical attribute used for camps timetable
        /// </summary>
        public bool IsCamp
        {
            get { return _IsCamp; }
            set { SetField(ref _IsCamp, value, nameof(IsCamp)); }
        }

        /// <summary>
        /// Replacing the list goes through SetField, but changes to the items inside the current
        /// list do not.
        /// </summary>
        private List<TimetableIcon> _Icons;
        public List<TimetableIcon> Icons
        {
            get { return _Icons; }
            set { SetField(ref _Icons, value, nameof(Icons)); }
        }


        /// <summary>
        /// ShowBackground, BackgroundImageSource and BackgroundImageHeight are set independently;
        /// nothing here ties the flag to whether a source or height is present.
        /// </summary>
        private bool _ShowBackground;
        public bool ShowBackground
        {
            get { return _ShowBackground; }
            set { SetField(ref _ShowBackground, value, nameof(ShowBackground)); }
        }

        private string _BackgroundImageSource;
        public string BackgroundImageSource
        {
            get { return _BackgroundImageSource; }
            set { SetField(ref _BackgroundImageSource, value, nameof(BackgroundImageSource)); }
        }

        private double _BackgroundImageHeight;
        public double BackgroundImageHeight
        {
            get { return _BackgroundImageHeight; }
            set { SetField(ref _BackgroundImageHeight, value, nameof(BackgroundImageHeight)); }
        }

        /// <summary>
        /// HasHomework, HasVideoConference, HasPresence and HasFiles are filled in by the caller;
        /// none is computed from other members of this class.
        /// </summary>
        private bool _HasHomework;
        public bool HasHomework
        {
            get { return _HasHomework; }
            set { SetField(ref _HasHomework, value, nameof(HasHomework)); }
        }

        private bool _HasVideoConference;
        public bool HasVideoConference
        {
            get { return _HasVideoConference; }
            set { SetField(ref _HasVideoConference, value, nameof(HasVideoConference)); }
        }

        private bool _HasPresence;
        public bool HasPresence
        {
            get { return _HasPresence; }
            set { SetField(ref _HasPresence, value, nameof(HasPresence)); }
        }

        private bool _HasFiles;
        public bool HasFiles
        {
            get { return _HasFiles; }
            set { SetField(ref _HasFiles, value, nameof(HasFiles)); }
        }

        /// <summary>
        /// IsEmpty is likewise a stored flag, not derived from Name, Topic or the other fields.
        /// </summary>
        private bool _IsEmpty;
        public bool IsEmpty
        {
            get { return _IsEmpty; }
            set { SetField(ref _IsEmpty, value, nameof(IsEmpty)); }
        }
    }
}

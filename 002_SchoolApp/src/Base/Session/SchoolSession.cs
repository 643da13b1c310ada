using System;
using System.Collections.Generic;
using SchoolApp.Shared.Models;

namespace SchoolApp.Base.Session
{
    /// <summary>
    /// Timetable and grading settings for the school, filled with defaults by Session.Initialize
    /// and with the signed-in user's settings by Init; the counts and periods come from
    /// Session.UpdateNotificationNumbers.
    /// </summary>
    public class SchoolSession
    {
        public SchoolSettings SchoolSettings { get; set; }

        public string UrgentMessage { get; set; }

        /// <summary>
        /// Item1 is the period start and Item2 its end.
        /// </summary>
        public Tuple<DateTime, DateTime> TimetablePeriod { get; set; } = new Tuple<DateTime, DateTime>(DateTime.MinValue, DateTime.MaxValue);

        public Tuple<DateTime, DateTime> MenuPeriod { get; set; } = new Tuple<DateTime, DateTime>(DateTime.MinValue, DateTime.MaxValue);

        public int NumberOfNotViewedPupilPayments { get; set; }

        public List<LicenseType> Licenses { get; set; }

        /// <summary>
        /// Takes the user's school settings; null keeps the settings already held.
        /// </summary>
        public void Init(SchoolSettings schoolSettings)
        {
            if (schoolSettings != null)
            {
                SchoolSettings = schoolSettings;
            }
        }

        /// <summary>
        /// Converts a device time to the school's local time by the school's UTC offset; without
        /// settings the time is returned as given.
        /// </summary>
        public DateTime ToSchoolLocalTime(DateTime dateTime)
        {
            if (SchoolSettings == null)
            {
                return dateTime;
            }

            return DateTime.SpecifyKind(dateTime.ToUniversalTime() + SchoolSettings.SchoolLocalTimeUtcOffset, DateTimeKind.Unspecified);
        }
    }
}

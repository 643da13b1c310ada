using System;

namespace SchoolApp.Base.Session
{
    /// <summary>
    /// The timetable period sent by the session with the TIMETABLE_PERIOD message.
    /// </summary>
    public class Period
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}

/*
 * Calendar shapes: CalendarModel is one entry on a Day with a CalendarType, a color string and
 * text fields for notes, meeting name and video link, with MeetingTime also held as plain text;
 * CalendarStopDaysModel pairs an amount with a date list.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class CalendarStopDaysModel
    {
        public int Amount { get; set; }

        public List<DateTime> UsedDates { get; set; }
    }

    public class CalendarModel
    {
        public int CalendarID { get; set; }

        public string Name { get; set; }

        public string Notes { get; set; }

        public string VideoConferenceLink { get; set; }

        public string MeetingName { get; set; }

        public string MeetingTime { get; set; }

        public DateTime Day { get; set; }

        public CalendarType Type { get; set; }

        public string Color { get; set; }
    }
}

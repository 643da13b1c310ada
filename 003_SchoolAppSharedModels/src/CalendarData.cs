/*
 * Calendar payload: an entry list, start and end dates, and a stop-days summary holding an amount
 * and the dates used.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class CalendarData
    {
        public List<CalendarModel> CalendarList { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public CalendarStopDaysModel StatisticsStopDaysData { get; set; }
    }
}

/*
 * Week helpers in which both list builders walk from StartOfWeek of today and pair each day's
 * ToInt number, Monday 1 through Sunday 7, with its name in the current culture.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Base.Helpers
{
    public static class DatetimeHelper
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek = DayOfWeek.Monday)
        {
            // Days back to the week start; +7 keeps it non-negative: a Sunday with a Monday start
            // gives (7 + (0 - 1)) % 7 = 6.
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }

        public static DateTime EndOfWeek(this DateTime dt, DayOfWeek startOfWeek = DayOfWeek.Monday)
        {
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            // The last day of the week at midnight, not the end of that day.
            return dt.AddDays(-1 * diff + 6).Date;
        }

        public static int ToInt(this DayOfWeek d)
        {
            // An enum's hash code is its underlying value, Sunday 0 to Saturday 6; Sunday is moved
            // to 7.
            var num = d.GetHashCode();
            if (num == 0)
                num = 7;
            return num;
        }

        public static List<DayOfWeekModel> GetDayOfWeeks()
        {
            var model = new List<DayOfWeekModel>();
            var dt = DateTime.Today.StartOfWeek();
            for (int i = 1; i <= 7; i++)
            {
                // "dddd" gives the full day name; the short list uses the abbreviated "ddd" form.
                model.Add(new DayOfWeekModel() { Id = dt.DayOfWeek.ToInt(), Name = dt.ToString("dddd") });
                dt = dt.AddDays(1);
            }
            return model;
        }

        public static List<DayOfWeekModel> GetShortDayOfWeeks()
        {
            var model = new List<DayOfWeekModel>();
            var dt = DateTime.Today.StartOfWeek();
            for (int i = 1; i <= 7; i++)
            {
                model.Add(new DayOfWeekModel() { Id = dt.DayOfWeek.ToInt(), Name = dt.ToString("ddd") });
                dt = dt.AddDays(1);
            }
            return model;
        }

        public static string ToTimeString(this TimeSpan time)
        {
            // Days are dropped, so 1 day 2 hours shows as 02:00.
            return time.ToString("hh") + ":" + time.ToString("mm");
        }

        public static DateTime ToDateTimeWithoutKind(this DateTime time)
        {
            // The result has Kind Unspecified and no milliseconds.
            return new DateTime
            (
                time.Year,
                time.Month,
                time.Day,
                time.Hour,
                time.Minute,
                time.Second
            );
        }
    }
}

/*
 * Date helpers for weekly timetables, menu selection and lesson editing, plus a fixed month-first
 * text format. Weeks are Monday-based by default. StartOfWeek and EndOfWeek feed
 * GetTimetableLastDay and IsLessonEditable. GetMenuFirstEditableDay first updates the timetable's
 * last day through GetTimetableLastDay and then chooses its day offset. Returned DateTime values
 * carry no time of day.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SchoolApp.Shared.Extensions
{
    public static class DatetimeHelper
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek = DayOfWeek.Monday)
        {
            // DayOfWeek runs from Sunday 0 to Saturday 6, and adding 7 keeps the difference
            // non-negative before the modulo. With a Monday start, a Sunday gives (7 + (0 - 1)) %
            // 7 = 6 days back and a Wednesday gives 2.
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }

        public static DateTime EndOfWeek(this DateTime dt, DayOfWeek startOfWeek = DayOfWeek.Monday)
        {
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            // Six days after the week start, so with a Monday start this is that week's Sunday at
            // midnight.
            return dt.AddDays(-1 * diff + 6).Date;
        }

        public static DateTime WithoutKind(this DateTime dt)
        {
            // Rebuilds the date from its parts, dropping the time and leaving Kind as Unspecified.
            return new DateTime(dt.Year, dt.Month, dt.Day);
        }

        /// <summary>
        /// For a value below 7, looks at the workDays inside the Monday-to-Sunday week of weekDay.
        /// If the latest of them is a Sunday it returns 7, and for any other day it returns 6. For
        /// example, 5 with a Saturday work day in that week becomes 6. Values of 7 or more, and
        /// weeks with no work days, come back unchanged.
        /// </summary>
        public static int GetTimetableLastDay(this DateTime weekDay, int currentLastDay, List<DateTime> workDays)
        {
            // additional check for the last day of school of the selected week
            if (currentLastDay < 7)
            {
                DateTime weekStart = weekDay.StartOfWeek(DayOfWeek.Monday);
                DateTime weekEnd = weekDay.EndOfWeek(DayOfWeek.Monday);

                // Bounds are inclusive and weekEnd is Sunday at midnight, so entries are expected
                // as bare dates.
                List<DateTime> workDaysInSelectedWeek = workDays.Where(x => weekStart <= x && x <= weekEnd).ToList();
                if (workDaysInSelectedWeek.Any())
                {
                    var lastWorkDay = workDaysInSelectedWeek.OrderByDescending(d => d).First();
                    if (lastWorkDay.DayOfWeek == DayOfWeek.Sunday)
                    {
                        return 7;
                    }
                    else
                    {
                        return 6;
                    }
                }
            }

            return currentLastDay;
        }

        /// <summary>
        /// Picks the first date a menu can still be chosen for, and shiftTime moves the cut-off.
        /// With a shift of 14 hours, Wednesday at 10:00 counts as Tuesday and yields Thursday,
        /// while Wednesday at 15:00 yields Friday.
        /// </summary>
        public static DateTime GetMenuFirstEditableDay(this DateTime date, TimeSpan shiftTime, bool allowSelectionOnSaturday, bool allowSelectionOnSunday, int timetableLastDay, List<DateTime> workDays)
        {
            //with timetable
            timetableLastDay = GetTimetableLastDay(date, timetableLastDay, workDays);

            DateTime dateNew = (date - shiftTime).Date;
            // Monday to Wednesday always move two days ahead.
            if (dateNew.DayOfWeek == DayOfWeek.Monday || dateNew.DayOfWeek == DayOfWeek.Tuesday || dateNew.DayOfWeek == DayOfWeek.Wednesday)
            {
                return dateNew.AddDays(2);
            }
            else if (dateNew.DayOfWeek == DayOfWeek.Thursday)
            {
                // Thursday: a timetable running past Friday gives Saturday, otherwise the next
                // Monday.
                if (timetableLastDay > 5)
                    return dateNew.AddDays(2);
                else
                    return dateNew.AddDays(4);
            }
            else if (dateNew.DayOfWeek == DayOfWeek.Friday)
            {
                // Friday with a five-day timetable gives Monday if either weekend day is
                // selectable, otherwise Tuesday. A six-day timetable gives Monday, and any other
                // value gives Sunday.
                if (timetableLastDay == 5)
                {
                    if (allowSelectionOnSaturday || allowSelectionOnSunday)
                        return dateNew.AddDays(3);
                    else
                        return dateNew.AddDays(4);
                }
                else if (timetableLastDay == 6)
                {
                    return dateNew.AddDays(3);
                }
                else
                {
                    return dateNew.AddDays(2);
                }
            }
            else if (dateNew.DayOfWeek == DayOfWeek.Saturday)
            {
                // Saturday gives Monday when Sunday is a timetable day or selectable, otherwise
                // Tuesday. Sunday falls through to the final line and also gives Tuesday.
                if (timetableLastDay == 7 || allowSelectionOnSunday)
                    return dateNew.AddDays(2);
                else
                {
                    return dateNew.AddDays(3);
                }
            }
            return dateNew.AddDays(2);
        }

        public static string ToFormattedString(this DateTime dt)
        {
            return dt.ToString("MM.dd.yyyy");
        }

        /// <summary>
        /// Reverses ToFormattedString using the invariant culture; null, empty or any text not
        /// exactly in MM.dd.yyyy gives null.
        /// </summary>
        public static DateTime? FromFormattedString(this string dateString)
        {
            if (!String.IsNullOrEmpty(dateString)){
                if (DateTime.TryParseExact(dateString, "MM.dd.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateResult))
                {
                    return dateResult;
                }
            }

            return null;
        }

        public static string ToDateFormattedString(this DateTime? dt)
        {
            if (!dt.HasValue)
            {
                return null;
            }
            else
            {
                return dt.Value.ToDateFormattedString();
            }
        }

        public static string ToDateFormattedString(this DateTime dt)
        {
            return dt.ToString("MM.dd.yyyy");
        }

        /// <summary>
        /// A limit of 0 allows every date. A positive n allows dates later than n days before
        /// today: with n = 2, today and yesterday pass, but two days ago gives -2 + 2 = 0 and
        /// fails. A limit of -1 allows dates from this week's Monday on, and any other negative
        /// value allows none. Today is local time.
        /// </summary>
        public static bool IsLessonEditable(this DateTime dt, int numberOfDaysForLessonEditing)
        {
            if (numberOfDaysForLessonEditing >= 0)
            {
                if (numberOfDaysForLessonEditing == 0)
                {
                    return true;
                }
                else
                {
                    return (dt.Date - DateTime.Today.Date).TotalDays + numberOfDaysForLessonEditing > 0;
                }
            }
            if (numberOfDaysForLessonEditing == -1)
            {
                return dt.Date >= DateTime.Today.StartOfWeek(DayOfWeek.Monday);
            }

            return false;
        }
    }
}

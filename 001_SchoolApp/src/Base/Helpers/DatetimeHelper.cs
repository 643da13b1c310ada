/*
 * Date and time helpers for weeks that start on Monday by default, with day numbers running from 1
 * for Monday to 7 for Sunday. Day names come from DateTime formatting in the current culture.
 * GetTimeZoneNowTime reads a stored time zone preference and asks a registered ITimeZoneService
 * for the current time there.
 */
using SchoolApp.Base.Localization;
using SchoolApp.Synchronization;
using SchoolApp.Resx;
using System;
using System.Collections.Generic;
using System.Linq;
using SchoolApp.Base;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Helpers
{
    public static class DatetimeHelper
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek = DayOfWeek.Monday)
        {
            // Counts the days back to the start of the week. For Sunday with a Monday start, (7 +
            // (0 - 1)) % 7 = 6, so the date moves back six days to Monday; for Wednesday, (7 + 2)
            // % 7 = 2.
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }

        public static DateTime EndOfWeek(this DateTime dt, DayOfWeek startOfWeek = DayOfWeek.Monday)
        {
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            // Goes back to the week's start and then forward six days, and .Date drops the time of
            // day.
            return dt.AddDays(-1 * diff + 6).Date;
        }

        public static int ToInt(this DayOfWeek d)
        {
            // An enum's hash code is its underlying value, Sunday = 0 to Saturday = 6. Mapping
            // Sunday to 7 gives Monday = 1 through Sunday = 7.
            var value = d.GetHashCode();

            if (value == 0)
                value = 7;

            return value;        
        }

        public static List<DayOfWeekModel> GetDayOfWeeks()
        {
            List<DayOfWeekModel> list = new List<DayOfWeekModel>();
            // Starting from this week's Monday makes the list run Monday to Sunday, with Ids 1 to
            // 7 in order.
            DateTime date = StartOfWeek(DateTime.Today);

            for (int i = 1; i <= 7; i++)
            {
                list.Add(new DayOfWeekModel { Id = date.DayOfWeek.ToInt(), Name = date.ToString("dddd") });
                date = date.AddDays(1);
            }

            return list;
        }

        public static List<DayOfWeekModel> GetShortDayOfWeeks()
        {
            List<DayOfWeekModel> list = new List<DayOfWeekModel>();
            DateTime date = StartOfWeek(DateTime.Today);

            for (int i = 1; i <= 7; i++)
            {
                list.Add(new DayOfWeekModel { Id = date.DayOfWeek.ToInt(), Name = date.ToString("ddd") });
                date = date.AddDays(1);
            }

            return list;
        }

        public static string ToTimeString(this TimeSpan time)
        {
            // In a TimeSpan format, "hh" is the hour component from 00 to 23, so days are dropped:
            // 1.02:05:00 gives "02:05".
            return $"{time.ToString("hh")}:{time.ToString("mm")}";
        }

        public static DateTime ToDateTimeWithoutKind(this DateTime time)
        {
            // The new DateTime has an Unspecified Kind and keeps nothing below whole seconds.
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
        }

        public static string GetDayOfWeekName(this DayOfWeek dayOfWeek)
        {
            // Looks up the localized full name by its 1 to 7 Id. The enum's English name is used
            // only if no entry matches.
            var dayModel = GetDayOfWeeks().Where(x => x.Id == dayOfWeek.ToInt()).FirstOrDefault();
            
            string dayName = dayModel != null ? dayModel.Name : dayOfWeek.ToString();

            if (!string.IsNullOrEmpty(dayName))
            {
                // Upper-cases just the first character, since some cultures format day names in
                // lower case.
                dayName = dayName[0].ToString().ToUpper() + dayName.Substring(1);
            }

            return dayName;
        }

        public static DateTime GetTimeZoneNowTime()
        {
            // When no time zone is stored, the device's local time is returned.
            if (Microsoft.Maui.Storage.Preferences.Default.ContainsKey(AccountManager.TIMEZONE_KEY))
            {
                var timeZoneId = Microsoft.Maui.Storage.Preferences.Default.Get(AccountManager.TIMEZONE_KEY, "");
                var now = ServiceHelper.GetService<ITimeZoneService>().GetNowTime(timeZoneId);
                return now;
            }

            return DateTime.Now;
        }

        public static string DateFormat = "dd-MM-yyyy";



    }


    /// <summary>
    /// A bindable pair of a day number, using the numbering from ToInt, and a display name; both
    /// setters go through the base SetField.
    /// </summary>
    public class DayOfWeekModel : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }

        private string _Name;
        public string Name { get { return _Name; } set { SetField(ref _Name, value, "Name"); } }
    }
}

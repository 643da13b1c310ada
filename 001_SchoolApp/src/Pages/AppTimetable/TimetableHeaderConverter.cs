/*
 * Turns a bound day number into the localized weekday name and passes it through Capitalize for a
 * timetable header, using day names cached from the UI culture rather than the converter's culture
 * argument.
 */
using System.Globalization;
using SchoolApp.Base.Helpers;

namespace SchoolApp.Pages.AppTimetable;

public class TimetableHeaderConverter : IValueConverter
{
    private static DateTimeFormatInfo _DateTimeFormat;
    /// <summary>
    /// The format is read once from the current thread's UI culture, so later culture changes on
    /// any thread are not picked up.
    /// </summary>
    public static DateTimeFormatInfo DateTimeFormat => _DateTimeFormat ??= System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var strDay = "";

        if (int.TryParse(value.ToString(), out var day))
        {
            // DayOfWeek counts Sunday as 0, so 7 also maps to Sunday, while 1 stays Monday.
            if (day == 7) day = 0;

            strDay = DateTimeFormat.GetDayName((DayOfWeek)day);
        }

        return strDay.Capitalize();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

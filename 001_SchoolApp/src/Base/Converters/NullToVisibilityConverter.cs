/*
 * Returns true only for a non-empty string; null, an empty string and any value that is not a
 * string give false, while whitespace-only text counts as non-empty.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace SchoolApp.Base.Converters
{
    public class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? false : true;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

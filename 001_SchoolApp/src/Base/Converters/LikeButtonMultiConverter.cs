/*
 * Bundles the first two bound values into a new two-element object array so that one binding
 * target receives both; the binding must supply at least two values or the indexing throws.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace SchoolApp.Base.Converters
{
    public class LikeButtonMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return new object[] { values[0], values[1] };
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

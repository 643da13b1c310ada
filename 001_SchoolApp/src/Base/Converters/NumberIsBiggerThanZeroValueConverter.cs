/*
 * Returns true only for a boxed int above zero. Other numeric types, such as long or double, and
 * null give false.
 */
using System;

namespace SchoolApp.Base.Converters
{
    public class NumberIsBiggerThanZeroValueConverter : ValueConverterBase<object, bool>
    {
        protected override bool Convert(object value, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int number)
            {
                return number > 0;
            }

            return false;
        }
    }
}

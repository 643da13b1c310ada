/*
 * Converts a bound value to true when it holds some content and to false otherwise.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace SchoolApp.Base.Converters
{
    public class AvailabilityToBoolValueConverter : ValueConverterBase<object, bool>
    {
        protected override bool Convert(object value, object parameter, CultureInfo culture)
        {
            // Tested before IEnumerable because a string is also enumerable; here whitespace-only
            // text counts as empty.
            if (value is string)
                return !string.IsNullOrWhiteSpace((string)value);

            if (value is IEnumerable)
                return ((IEnumerable)value).OfType<object>().Any();

            return value != null;
        }
    }
}

/*
 * Produces an opacity of 1 or 0 for a bound value. Only iOS computes it: Android and every other
 * platform always get 1.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SchoolApp.Base.Converters
{
    public class VisibilityOpacityValueConverter : ValueConverterBase<object, double>
    {
        protected override double Convert(object value, object parameter, CultureInfo culture)
        {
            switch (Device.RuntimePlatform)
            {
                case "Android":
                    return 1;
                case "iOS":
                    if (value is bool)
                        return (bool)value ? 1 : 0;
                    break;
                default:
                    return 1;
            }

            // Reached only on iOS with a non-bool value: blank text, an empty collection or null
            // give 0, and anything else gives 1.
            if (value is string)
                return string.IsNullOrWhiteSpace((string)value) ? 0 : 1;

            if (value is IEnumerable)
                return ((IEnumerable)value).OfType<object>().Any() ? 1 : 0;

            if (value is ValueType)
                return value == null ? 0 : 1;

            return value == null ? 0 : 1;
        }
    }
}

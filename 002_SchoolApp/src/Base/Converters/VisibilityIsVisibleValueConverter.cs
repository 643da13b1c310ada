/*
 * Produces an IsVisible flag that is computed only on Android; iOS and every other platform always
 * get true.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SchoolApp.Base.Converters
{
    public class VisibilityIsVisibleValueConverter : ValueConverterBase<object, bool>
    {
        protected override bool Convert(object value, object parameter, CultureInfo culture)
        {
            switch (Device.RuntimePlatform)
            {
                case "iOS":
                    return true;
                case "Android":
                    // An Android bool passes straight through; any other value falls to the
                    // content checks below, so an empty list gives false.
                    if (value is bool)
                        return (bool)value;
                    break;
                default:
                    return true;
            }

            if (value is string)
                return !string.IsNullOrWhiteSpace((string)value);

            if (value is IEnumerable)
                return ((IEnumerable)value).OfType<object>().Any();

            return value != null;
        }
    }
}

/*
 * Applies the same visibility checks as VisibilityIsVisibleValueConverter, but only on iOS. It
 * returns opacity 0 for false, blank text, empty sequences or null, and 1 otherwise. Android and
 * other platforms always get 1.
 */
using Microsoft.Maui.Devices;
using System.Collections;
using System.Linq;

namespace SchoolApp.Base.Converters;

public class VisibilityOpacityValueConverter : ValueConverterBase<object, double>
{
    protected override double Convert(object value, object parameter, System.Globalization.CultureInfo culture)
    {
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            return 1;
        }

        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            if (value is bool)
            {
                return ((bool)value) == false ? 0 : 1;
            }

            if (value is string)
            {
                return string.IsNullOrWhiteSpace((string)value) == false ? 1 : 0;
            }

            // Any() stops at the first element, so a large sequence is not fully enumerated.
            if (value is IEnumerable)
            {
                return (value as IEnumerable).OfType<object>().Any() == false ? 0 : 1;
            }

            return value == null ? 0 : 1;
        }

        return 1.0;
    }
}

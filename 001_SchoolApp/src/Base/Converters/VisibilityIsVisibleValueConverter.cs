/*
 * On Android only, turns a bound value into a visibility flag: true, non-blank text, non-empty
 * sequences and any other non-null object count as visible. iOS and other platforms always get
 * true.
 */
using Microsoft.Maui.Devices;
using System.Collections;
using System.Linq;

namespace SchoolApp.Base.Converters;

public class VisibilityIsVisibleValueConverter : ValueConverterBase<object, bool>
{
    protected override bool Convert(object value, object parameter, System.Globalization.CultureInfo culture)
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return true;
        }

        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            if (value is bool)
            {
                return (bool)value;
            }

            // Checked before IEnumerable because a string is also a sequence, and whitespace-only
            // text must stay hidden.
            if (value is string)
            {
                return string.IsNullOrWhiteSpace((string)value) == false;
            }

            if (value is IEnumerable)
            {
                return (value as IEnumerable).OfType<object>().Any();
            }

            return value != null;
        }

        return true;
    }
}

/*
 * Negates a boolean in both directions, so a binding can show the opposite of a flag. A non-bool
 * input reaches Convert as false and yields true.
 */
using System;

namespace SchoolApp.Base.Converters
{
    public class BoolInverseValueConverter : ValueConverterBase<bool, bool>
    {
        protected override bool Convert(bool value, object parameter, System.Globalization.CultureInfo culture)
        {
            return !value;
        }

        protected override bool ConvertBack(bool value, object parameter, System.Globalization.CultureInfo culture)
        {
            return !value;
        }
    }
}

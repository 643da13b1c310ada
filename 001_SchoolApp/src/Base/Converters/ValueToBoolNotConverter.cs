using System;

namespace SchoolApp.Base.Converters
{
    public class ValueToBoolNotConverter : ValueConverterBase<object, bool>
    {
        /// <summary>
        /// The value counts as "not set" when it equals the parameter, which gives true. XAML passes
        /// ConverterParameter as a string, so both sides are compared as invariant text
        /// (ConverterParameter=0 gives true for a count of 0).
        /// </summary>
        protected override bool Convert(object value, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.Equals(System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture),
                System.Convert.ToString(parameter, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}

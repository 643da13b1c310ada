/*
 * Formats a nullable decimal mark for display, empty when null; the invariant culture keeps a dot,
 * so 10.5 shows as "10.5".
 */
using System;
using System.Globalization;

namespace SchoolApp.Base.Converters
{
    public class LessonMarkConverter : ValueConverterBase<decimal?, string>
    {
        protected override string Convert(decimal? value, object parameter, CultureInfo culture)
        {
            if (!value.HasValue)
                return "";

            return value.Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}

/*
 * Formats a nullable decimal mark as text with invariant culture, so 4.5 becomes "4.5" under any
 * locale. Null gives an empty string.
 */
using System.Globalization;

namespace SchoolApp.Base.Converters
{
    public class LessonMarkConverter : ValueConverterBase<decimal?, string> 
    {
        protected override string Convert(decimal? value, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            return value.Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}

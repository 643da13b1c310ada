/*
 * Returns true when a bound value is missing or empty: null, a blank or whitespace-only string, or
 * a sequence with no elements.
 */
using SchoolApp.Base.Converters;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace SchoolApp.Base.Converters
{
	public class AvailabilityToBoolInversedValueConverter : ValueConverterBase<object, bool>
	{
		protected override bool Convert(object value, object parameter, CultureInfo culture)
		{
			// Strings are tested before IEnumerable because a string is itself enumerable, and "
			// " would otherwise count as present.
			if (value is string)
				return string.IsNullOrWhiteSpace((string)value);
			if (value is IEnumerable iter)
				return !iter.OfType<object>().Any();
			return value is null;
		}
	}
}

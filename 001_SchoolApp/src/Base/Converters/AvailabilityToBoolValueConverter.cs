/*
 * Returns true when a bound value is present: a string with visible characters, a sequence with at
 * least one element, or any other non-null object.
 */
using SchoolApp.Base.Converters;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace SchoolApp.Base.Converters
{
	public class AvailabilityToBoolValueConverter : ValueConverterBase<object, bool>
	{
		protected override bool Convert(object value, object parameter, CultureInfo culture)
		{
			// Strings come first because a string is also IEnumerable, and whitespace must count
			// as absent.
			if (value is string)
				return !string.IsNullOrWhiteSpace((string)value);
			if (value is IEnumerable iter)
				return iter.OfType<object>().Any();
			return value is not null;
		}
	}
}

/*
 * True only for an enumerable with more than one element; null, non-enumerables and single items
 * give false, while the string "ab" gives true.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace SchoolApp.Base.Converters
{
    public class ManyItemsValueConverter : ValueConverterBase<object, bool>
    {
        protected override bool Convert(object value, object parameter, CultureInfo culture)
        {
            return value is IEnumerable 
                && ((IEnumerable)value).OfType<object>().Count() > 1;
        }
    }
}

/*
 * Reports true when the bound value is a sequence with more than one element. Non-sequences and
 * null give false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApp.Base.Converters
{
    public class ManyItemsValueConverter : ValueConverterBase<object, bool>
    {
        protected override bool Convert(object value, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IEnumerable enumerable)
            {
                // Counts every element, so a string counts its characters.
                return enumerable.OfType<object>().Count() > 1;
            }

            return false;
        }
    }
}

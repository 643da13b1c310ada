/*
 * Adapts IValueConverter to typed overrides: the explicit interface methods cast the incoming
 * object to TFrom or TTo, substituting that type's default when the value is null or of another
 * type, then call the protected Convert or ConvertBack. Subclasses override only the direction
 * they use, and the other throws NotImplementedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SchoolApp.Base.Converters
{
    public class ValueConverterBase<TFrom, TTo> : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var from = default(TFrom);
            if (value is TFrom)
                from = (TFrom)value;
            return Convert(from, parameter, culture);
        }
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var to = default(TTo);
            if (value is TTo)
                to = (TTo)value;
            return ConvertBack(to, parameter, culture);
        }

        protected virtual TTo Convert(TFrom value, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        protected virtual TFrom ConvertBack(TTo value, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Adapts the untyped IValueConverter calls to typed overrides. Each explicit interface method
 * casts the incoming value and hands it to a protected virtual method, which subclasses override
 * for the direction they support.
 */
using System;
using System.Globalization;

using Microsoft.Maui.Controls;

namespace SchoolApp.Base.Converters;

public class ValueConverterBase<TFrom, TTo> : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value of another type, or null, falls back to default(TFrom), for example false for
        // bool.
        var fromValue = default(TFrom);
        if (value is TFrom)
        {
            fromValue = (TFrom)value;
        }

        return this.Convert(fromValue, parameter, culture);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var toValue = default(TTo);
        if (value is TTo)
        {
            toValue = (TTo)value;
        }

        return this.ConvertBack(toValue, parameter, culture);
    }

    protected virtual TTo Convert(TFrom value, object parameter, CultureInfo culture)
    {
        // A direction that is not overridden throws NotSupportedException.
        throw new NotSupportedException();
    }

    protected virtual TFrom ConvertBack(TTo value, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

/*
 * Compares a bound enum with the enum given as the converter parameter by their integer values. On
 * write-back, it sets the source to the parameter's enum when the target becomes true.
 */
using Microsoft.Maui.Controls;
using System;

namespace SchoolApp.Base.Converters
{
    public class ExpectedEnumConverter : IValueConverter
    {
        public object Convert(object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            return (value != null) && (parameter != null)
                ? (int)value == (int)parameter
                : false;
        }

        public object ConvertBack(object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A false value returns Binding.DoNothing, which leaves the source unchanged.
            return value.Equals(true)
                ? Enum.Parse(targetType, parameter.ToString())
                : Binding.DoNothing;
        }
    }
}

/*
 * Turns a bool into an Editor auto-size option: true gives Disabled and false gives TextChanges,
 * so the Editor grows with its text unless the flag is set; non-bool values also give TextChanges.
 */
using System.Globalization;
using Microsoft.Maui.Controls;

namespace SchoolApp.Base.Converters
{
    public class BoolToAutoSizeConverter : ValueConverterBase<object, object>
    {
        protected override object Convert(object value, object parameter, CultureInfo culture)
        {
            if (value is bool boolValue)
            {
                return boolValue ? EditorAutoSizeOption.Disabled : EditorAutoSizeOption.TextChanges;
            }

            return EditorAutoSizeOption.TextChanges; // 기본값
        }
    }
}

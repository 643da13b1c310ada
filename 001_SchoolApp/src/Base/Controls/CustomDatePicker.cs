/*
 * A DatePicker that asks for a fresh layout measurement whenever its Date changes, so its size can
 * follow the new date text.
 */
using Microsoft.Maui.Controls;

namespace SchoolApp.Base.Controls;

public class CustomDatePicker : DatePicker
{
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == DateProperty.PropertyName)
        {
            InvalidateMeasure();
        }
    }
}

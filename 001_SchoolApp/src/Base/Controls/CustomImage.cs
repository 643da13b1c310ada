/*
 * An Image with an extra two-way bindable Foreground color, null by default, which this class only
 * stores and never applies.
 */
using Microsoft.Maui.Controls;

namespace SchoolApp.Base.Controls;

public class CustomImage : Image
{
    public static readonly BindableProperty ForegroundProperty = 
        BindableProperty.Create("Foreground", typeof(Microsoft.Maui.Graphics.Color), typeof(CustomImage), null, BindingMode.TwoWay);
    public Microsoft.Maui.Graphics.Color Foreground
    {
        get => (Microsoft.Maui.Graphics.Color)GetValue(ForegroundProperty);
        set => SetValue(ForegroundProperty, value);
    }

}

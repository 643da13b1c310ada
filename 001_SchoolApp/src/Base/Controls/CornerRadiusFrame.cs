/*
 * A Frame whose own bindable CornerRadius, a four-corner value, hides the base single-number
 * radius, which the constructor sets to zero.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace SchoolApp.Base.Controls;

public class CornerRadiusFrame : Frame
{
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
        nameof(CornerRadius),
        typeof(CornerRadius),
        typeof(CornerRadiusFrame),
        defaultBindingMode: BindingMode.TwoWay);

    public CornerRadiusFrame()
    {
        // This sets the hidden base property, not the new one declared below.
        base.CornerRadius = 0;
    }

    /// <summary>
    /// Because this hides the base member with new, code holding the control as a Frame reads the
    /// base value.
    /// </summary>
    public new CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }
}

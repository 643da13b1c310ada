/*
 * A Frame with its shadow switched on; OutlineColor is passed on to BorderColor.
 */
namespace SchoolApp.Base.Controls;

/// <summary>
/// Frame with a drop shadow; OutlineColor is the border colour.
/// </summary>
public class CustomShadowFrame : Frame
{
    /// <summary>
    /// Each new OutlineColor overwrites BorderColor. A BorderColor set directly lasts only until
    /// OutlineColor next changes.
    /// </summary>
    public static readonly BindableProperty OutlineColorProperty =
        BindableProperty.Create(nameof(OutlineColor), typeof(Color), typeof(CustomShadowFrame), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomShadowFrame)bindable).BorderColor = (Color)newValue);

    public CustomShadowFrame()
    {
        HasShadow = true;
    }

    public Color OutlineColor
    {
        get => (Color)GetValue(OutlineColorProperty);
        set => SetValue(OutlineColorProperty, value);
    }
}

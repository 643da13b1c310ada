/*
 * Renders an SVG-capable cached image that can be recolored. Setting TintColor replaces the
 * image's Transformations with one solid tint built from that color. A null color clears all
 * transformations.
 */
using FFImageLoading.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace SchoolApp.Base.Controls;
public class TintedCachedImage : FFImageLoading.Svg.Maui.SvgCachedImage
{
    public static new BindableProperty TintColorProperty =
        BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(TintedCachedImage), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: UpdateColor);

    /// <summary>
    /// Any transformations set elsewhere are overwritten rather than appended to.
    /// </summary>
    private static void UpdateColor(BindableObject bindable, object oldColor, object newColor)
    {
        TintedCachedImage image = (TintedCachedImage)bindable;

        Color? color = newColor as Color;

        // Null Check the Color so you don't get any exceptions:
        if (color != null)
        {
            if (color is Color tempColor)
                image.Transformations = new System.Collections.Generic.List<FFImageLoading.Work.ITransformation>{
                    new FFImageLoading.Transformations.TintTransformation((int)(tempColor.Red * 255), (int)(tempColor.Green * 255), (int)(tempColor.Blue * 255), (int)(tempColor.Alpha * 255))
                    {
                        EnableSolidColor = true
                    }
                };
            else
                image.Transformations = null;
        }
        else
            image.Transformations = null;
    }

    public Color TintColor
    {
        get { return (Color)GetValue(TintColorProperty); }
        set { SetValue(TintColorProperty, value); }
    }
}

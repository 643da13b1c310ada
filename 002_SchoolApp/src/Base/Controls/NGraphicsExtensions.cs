/*
 * Converts colors between the MAUI and NGraphics types in both directions by passing the red,
 * green, blue and alpha components unchanged to the other type's constructor.
 */
namespace SchoolApp.Base.Controls
{
    using NGraphics;

    public static class NGraphicsExtensions
    {
        public static NGraphics.Color ToNGraphicsColor(this Microsoft.Maui.Graphics.Color color)
        {
            return new NGraphics.Color(color.Red, color.Green, color.Blue, color.Alpha);
        }

        public static Microsoft.Maui.Graphics.Color ToXFormsColor(this NGraphics.Color color)
        {
            return new Microsoft.Maui.Graphics.Color(color.Red, color.Green, color.Blue, color.Alpha);
        }
    }
}

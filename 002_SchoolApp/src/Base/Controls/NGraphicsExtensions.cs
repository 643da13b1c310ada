namespace SchoolApp.Base.Controls
{
    using NGraphics;
    using Xamarin.Forms;

    public static class NGraphicsExtensions
    {
        /// <summary>
        /// Copies the four channels in R, G, B, A order into the NGraphics constructor, so
        /// NGraphics can paint the Forms colors.
        /// </summary>
        public static NGraphics.Color ToNGraphicsColor(this Xamarin.Forms.Color color)
        {
            return new NGraphics.Color(color.R, color.G, color.B, color.A);
        }

        /// <summary>
        /// Reverse of ToNGraphicsColor, passing red, green, blue, alpha in that order.
        /// </summary>
        public static Xamarin.Forms.Color ToXFormsColor(this NGraphics.Color color)
        {
            return new Xamarin.Forms.Color(color.Red, color.Green, color.Blue, color.Alpha);
        }
    }
}

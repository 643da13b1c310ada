/*
 * Plain view holding two bindable values, an image source and a foreground color, without drawing
 * anything itself.
 */
using Xamarin.Forms;

namespace SchoolApp.Base.Controls
{
    public class CustomImage : View
    {
        /// <summary>
        /// Source is typed as a string rather than an ImageSource, so a binding must supply text
        /// such as a path or name.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
           BindableProperty.Create("Source", typeof(string), typeof(CustomImage));
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly BindableProperty ForegroundProperty =
           BindableProperty.Create("Foreground", typeof(Color), typeof(CustomImage));
        public Color Foreground
        {
            get { return (Color)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }
    }
}

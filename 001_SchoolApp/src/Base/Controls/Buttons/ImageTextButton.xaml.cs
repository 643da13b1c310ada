/*
 * A button built from compiled XAML that adds a bindable string ImageSource, which markup and
 * bindings can set.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace SchoolApp.Base.Controls.Buttons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageTextButton : BaseButton
    {
        public ImageTextButton()
        {
            // Builds the XAML-defined content; it must run before that content is used.
            InitializeComponent();
        }

        public const string ImageSourcePropertyName = "ImageSource";
        /// <summary>
        /// The default is null, so ImageSource reads null until it is set or bound.
        /// </summary>
        public static BindableProperty ImageSourceProperty = BindableProperty.Create(ImageSourcePropertyName, typeof(string), typeof(ImageTextButton), default(string));
        public string ImageSource
        {
            get
            {
                return (string)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }
    }
}

/*
 * Shows an image alongside a text label, exposing bindable properties that the control's own XAML
 * children bind to. The constructor points the Image and Label binding contexts at the control
 * itself, so values set on these properties reach those inner views. The image margin is scaled
 * from the app's screen width.
 */
namespace SchoolApp.Base.Controls
{
    public partial class GeneralImageLabel : ContentView
    {
        /// <summary>
        /// Text binds two-way with a null default, while the other properties bind one-way.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(GeneralImageLabel), null, BindingMode.TwoWay);
        public static BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(GeneralImageLabel), 16d, BindingMode.OneWay);
        public static BindableProperty IsSmallProperty = BindableProperty.Create(nameof(IsSmall), typeof(bool), typeof(GeneralImageLabel), false, BindingMode.OneWay);
        public static BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(GeneralImageLabel), null, BindingMode.OneWay);
        public static BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(GeneralImageLabel), null, BindingMode.OneWay);


        public GeneralImageLabel()
        {
            InitializeComponent();
            // Binding the inner views to this control keeps their XAML bindings on these
            // properties, whatever binding context the page gives the control.
            Image.BindingContext = this;
            Label.BindingContext = this;
            // Integer division truncates, so a width of 400 gives 26, and the vertical margin
            // becomes 26 / 1.5 ≈ 17.33.
            int margin = App.ScreenWidth/15;
            Image.Margin = new Thickness(margin, margin / 1.5, margin, margin / 1.5);
        }

        public string Text
        {
            // Each wrapper goes through GetValue and SetValue, so code, XAML and bindings all
            // share one stored value.
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Set by the MAUI lists for their compact rows; kept as given.
        /// </summary>
        public bool IsSmall
        {
            get { return (bool)GetValue(IsSmallProperty); }
            set { SetValue(IsSmallProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
    }
}

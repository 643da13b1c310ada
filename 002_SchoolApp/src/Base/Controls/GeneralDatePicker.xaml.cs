/*
 * A date-picker control that exposes a placeholder, a font size and a date as bindable properties.
 * The constructor points the inner label's and picker's bindings at the control itself and sets a
 * margin scaled to the screen width.
 */
using System;

namespace SchoolApp.Base.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralDatePicker
    {
        public static BindableProperty PlaceholderProperty = BindableProperty.Create(
            nameof(Placeholder), typeof(string), typeof(GeneralDatePicker));

        public static BindableProperty FontSizeSPProperty = BindableProperty.Create(
            nameof(FontSizeSP), typeof(int), typeof(GeneralDatePicker), 16);

        /// <summary>
        /// The DateTime.Now default is read once when this static field initializes, so every
        /// instance shares that moment. TwoWay mode lets a picked date flow back to the bound
        /// source.
        /// </summary>
        public static BindableProperty DateProperty = BindableProperty.Create(
            nameof(Date), typeof(DateTime), typeof(GeneralDatePicker), DateTime.Now, BindingMode.TwoWay);

        public GeneralDatePicker()
        {
            InitializeComponent();

            // Makes the XAML bindings resolve against this control's properties instead of an
            // inherited binding context.
            HiddenLabel.BindingContext = this;
            CustomPicker.BindingContext = this;
            // Integer division, for example 1080 / 15 = 72, which gives margins of 72 left and
            // right and 18 top and bottom.
            int width = App.ScreenWidth / 15;
            Margin = new Thickness(width, width / 4, width, width / 4);
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public int FontSizeSP
        {
            get { return (int)GetValue(FontSizeSPProperty); }
            set { SetValue(FontSizeSPProperty, value); }
        }

        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }
    }
}

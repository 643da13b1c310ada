/*
 * A date-range input view whose placeholder, font size and start and end dates are bindable
 * properties. The constructor binds the label and both pickers to the view itself and sizes
 * margins from the screen width; leaving the start picker moves focus to the end picker.
 */
using System;


namespace SchoolApp.Base.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralDateRange : ContentView
    {
        public static BindableProperty PlaceholderProperty = BindableProperty.Create(propertyName: "Placeholder", returnType: typeof(string), declaringType: typeof(TimeSpan), defaultValue: default(string));
        public static BindableProperty FontSizeSPProperty = BindableProperty.Create(propertyName: "FontSizeSP", returnType: typeof(int), declaringType: typeof(TimeSpan), defaultValue: 16);
        /// <summary>
        /// Two-way by default, so a picked date flows back to the bound source; the DateTime.Now
        /// default is fixed once, when the static field is initialized.
        /// </summary>
        public static BindableProperty StartDateProperty = BindableProperty.Create(propertyName: "StartDate", returnType: typeof(DateTime), declaringType: typeof(TimeSpan), defaultValue: DateTime.Now, defaultBindingMode: BindingMode.TwoWay);
        public static BindableProperty EndDateProperty = BindableProperty.Create(propertyName: "EndDate", returnType: typeof(DateTime), declaringType: typeof(TimeSpan), defaultValue: DateTime.Now, defaultBindingMode: BindingMode.TwoWay);

        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public int FontSizeSP { get => (int)GetValue(FontSizeSPProperty); set => SetValue(FontSizeSPProperty, value); }
        public DateTime StartDate { get => (DateTime)GetValue(StartDateProperty); set => SetValue(StartDateProperty, value); }
        public DateTime EndDate { get => (DateTime)GetValue(EndDateProperty); set => SetValue(EndDateProperty, value); }

        public GeneralDateRange()
        {
            InitializeComponent();

            // These children then read this view's properties instead of inheriting the caller's
            // binding context.
            HiddenLabel.BindingContext = this;
            CustomPickerStart.BindingContext = this;
            CustomPickerEnd.BindingContext = this;

            var appWidth = App.ScreenWidth;
            // For a screen width of 300 this gives 20 at the sides, 5 top and bottom, and 2 around
            // the separator.
            var horizontalMargin = appWidth / 15;
            Margin = new Thickness(horizontalMargin, horizontalMargin / 4, horizontalMargin, horizontalMargin / 4);

            Separator.Margin = new Thickness(horizontalMargin / 10, 0, horizontalMargin / 10, 0);
        }

        private void CustomPickerStart_Unfocused(object sender, FocusEventArgs e)
        {
            // Takes the user straight from the start date to the end date.
            CustomPickerEnd.Focus();
        }
    }
}

/*
 * Reusable control for choosing a time range: StartTime and EndTime are bindable TimeSpans that
 * default to 8:00 and 9:00, and the hidden label and both pickers bind against this control
 * itself. Once the start picker loses focus, focus moves on to the end picker.
 */
using System;

namespace SchoolApp.Base.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralTimeRange : ContentView
    {
        public static BindableProperty PlaceholderProperty =
                BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(GeneralTimeRange), null, BindingMode.OneWay);

        public static BindableProperty FontSizeSPProperty =
            BindableProperty.Create(nameof(FontSizeSP), typeof(int), typeof(GeneralTimeRange), 16, BindingMode.OneWay);

        /// <summary>
        /// TwoWay by default, so a time picked here flows back to a bound view model without each
        /// caller setting the mode.
        /// </summary>
        public static BindableProperty StartTimeProperty =
            BindableProperty.Create(nameof(StartTime), typeof(TimeSpan), typeof(GeneralTimeRange), new TimeSpan(8, 0, 0), BindingMode.TwoWay);

        public static BindableProperty EndTimeProperty =
            BindableProperty.Create(nameof(EndTime), typeof(TimeSpan), typeof(GeneralTimeRange), new TimeSpan(9, 0, 0), BindingMode.TwoWay);

        public GeneralTimeRange()
        {
            InitializeComponent();

            // Setting the children's context to this control, not the inherited page context, lets
            // their bindings resolve against this control's own properties.
            HiddenLabel.BindingContext = this;
            CustomPickerStart.BindingContext = this;
            CustomPickerEnd.BindingContext = this;

            // Integer division throughout: a 360-wide screen gives margin 24, so 6 top and bottom,
            // and the separator gets 2 on each side (24 / 10 truncated).
            int margin = App.ScreenWidth / 15;
            Margin = new Thickness(margin, margin / 4, margin, margin / 4);
            Separator.Margin = new Thickness(margin / 10, 0, margin / 10, 0);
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

        public TimeSpan StartTime
        {
            get { return (TimeSpan)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public TimeSpan EndTime
        {
            get { return (TimeSpan)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        private void CustomPickerStart_Unfocused(object sender, FocusEventArgs e)
        {
            // Chains entry so the end time is asked for right after the start time.
            CustomPickerEnd.Focus();
        }
    }
}

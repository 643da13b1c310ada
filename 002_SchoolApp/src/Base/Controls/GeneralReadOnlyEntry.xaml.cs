
/*
 * A content view that exposes placeholder, font size and text as bindable properties, binds its
 * inner label and picker to itself so their bindings read those properties, and sizes its margin
 * from the app's screen width.
 */
namespace SchoolApp.Base.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralReadOnlyEntry : ContentView
    {
        public static BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(GeneralReadOnlyEntry), defaultValue: null);
        public static BindableProperty FontSizeSPProperty =
            BindableProperty.Create(nameof(FontSizeSP), typeof(int), typeof(GeneralReadOnlyEntry), defaultValue: 16);
        public static BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(GeneralReadOnlyEntry), defaultValue: null);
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
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public GeneralReadOnlyEntry()
        {
            InitializeComponent();

            // Pointing both children at this control makes their bindings resolve against its
            // properties rather than an inherited context; the named children exist only after
            // InitializeComponent.
            HiddenLabel.BindingContext = this;
            CustomPicker.BindingContext = this;

            var screenWidth = App.ScreenWidth;

            var spacing = screenWidth / 15;
            // For a screen width of 360, spacing is 24, giving margins of 24 at the sides and 6 at
            // the top and bottom.
            this.Margin = new Thickness(spacing, spacing / 4, spacing, spacing / 4);
        }
    }
}

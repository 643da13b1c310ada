
/*
 * Shows an Image and a Label side by side inside a content view, with both children bound to the
 * control itself. The control exposes Text (two-way), FontSizeSP (default 16) and FontFamily as
 * bindable properties. Margins come from the current App.ScreenWidth, so the spacing follows the
 * device width.
 */
namespace SchoolApp.Base.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralLinkLabel : ContentView
    {
        public GeneralLinkLabel()
        {
			InitializeComponent();
			// Pointing both children at this control lets their XAML bindings read Text,
			// FontSizeSP and FontFamily from it rather than from the page's inherited context.
			Image.BindingContext = this;
			Label.BindingContext = this;

			// Example: a ScreenWidth of 300 gives 20 horizontally and 5 vertically. The label gets
			// no right margin, while the image gets 20 on both sides.
			var defaultMargin = App.ScreenWidth / 15;
			Label.Margin = new Thickness(defaultMargin, defaultMargin / 4, 0, defaultMargin / 4);
			Image.Margin = new Thickness(defaultMargin, defaultMargin / 4, defaultMargin, defaultMargin / 4);
        }

		public static BindableProperty TextProperty = BindableProperty.Create("Text",
			 typeof(string), typeof(GeneralLinkLabel), null, BindingMode.TwoWay);
		public string Text
		{
			get
			{
				return (string)GetValue(TextProperty);
			}
			set
			{
				SetValue(TextProperty, value);
			}
		}

		public static BindableProperty FontSizeSPProperty = BindableProperty.Create("FontSizeSP", 
			typeof(int), typeof(GeneralLinkLabel), 16, defaultBindingMode: BindingMode.OneWay);
		public int FontSizeSP
		{
			get
			{
				return (int)GetValue(FontSizeSPProperty);
			}
			set
			{
				SetValue(FontSizeSPProperty, value);
			}
		}

		public static BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily",
			typeof(string), typeof(GeneralLinkLabel), null, defaultBindingMode: BindingMode.OneWay);
		public string FontFamily
		{
			get
			{
				return (string)GetValue(FontFamilyProperty);
			}
			set
			{
				SetValue(FontFamilyProperty, value);
			}
		}
	}
}

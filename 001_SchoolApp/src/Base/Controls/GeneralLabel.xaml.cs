/*
 * Wraps a Label declared in the view's XAML and exposes Text, FontSize and FontFamily as bindable
 * properties on the outer view. The constructor sets the inner Label's binding context to the view
 * itself, so bindings on the Label resolve against these properties instead of the context
 * inherited from the parent. InitializeComponent has to run first, because the Label field does
 * not exist before it. Margins are sized from App.ScreenWidth.
 */
using Microsoft.Maui.Controls.Xaml;
namespace SchoolApp.Base.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralLabel : ContentView
    {
        /// <summary>
        /// Text binds two-way by default, so changes made through the control flow back to the
        /// bound source; FontSize defaults to 16.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create(
           propertyName: "Text",
           returnType: typeof(string),
           declaringType: typeof(GeneralLabel),
           defaultValue: default(string),
           defaultBindingMode: BindingMode.TwoWay
            );

        public static BindableProperty FontSizeProperty = BindableProperty.Create(
            propertyName: "FontSize",
            returnType: typeof(int),
            declaringType: typeof(GeneralLabel),
            defaultValue: 16,
            defaultBindingMode: BindingMode.OneWay
             );

        public static BindableProperty FontFamilyProperty = BindableProperty.Create(
            propertyName: "FontFamily",
            returnType: typeof(string),
            declaringType: typeof(GeneralLabel),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay
              );

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public int FontSize
        {
            get => (int)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public GeneralLabel()
        {
            InitializeComponent();
            Label.BindingContext = this;
            int sideOffset = App.ScreenWidth / 15;
            // Integer division sets the margins: with ScreenWidth 375, sideOffset is 25, giving 25
            // left and right and 6 top and bottom (25/4 truncated).
            Label.Margin = new Thickness(sideOffset, sideOffset / 4, sideOffset, sideOffset / 4);
        }
    }
}

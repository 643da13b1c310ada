
/*
 * Wraps a picker (CustomPicker) and a HiddenLabel in a content view. Both children are bound to
 * the control, so its XAML can read Placeholder, Title, Items, SelectedItem and FontSizeSP from
 * it. SelectedItem defaults to a two-way binding, so a caller's binding can receive the selection
 * that flows through this property. ItemDisplayBinding is applied in code instead: its change
 * callback turns the path string into a Binding and assigns it straight to CustomPicker.
 */
namespace SchoolApp.Base.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralPicker : ContentView
    {
        public GeneralPicker()
        {
            InitializeComponent();
            // Both children must use this control as their context, or bindings to its properties
            // would resolve against the page instead.
            HiddenLabel.BindingContext = this;
            CustomPicker.BindingContext = this;

			// For example, a ScreenWidth of 300 gives margins of 20 on the left and right and 5 on
			// the top and bottom.
			var defaultMargin = App.ScreenWidth / 15;
			Margin = new Thickness(defaultMargin, defaultMargin / 4, defaultMargin, defaultMargin / 4);
		}

		public static BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder",
			 typeof(string), typeof(GeneralPicker), null, BindingMode.OneWay);
		public string Placeholder
		{
			get
			{
				return (string)GetValue(PlaceholderProperty);
			}
			set
			{
				SetValue(PlaceholderProperty, value);
			}
		}

		public static BindableProperty FontSizeSPProperty = BindableProperty.Create("FontSizeSP",
			typeof(int), typeof(GeneralPicker), 16, defaultBindingMode: BindingMode.OneWay);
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

		public static BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem",
			typeof(object), typeof(GeneralPicker), null, BindingMode.TwoWay);
		public object SelectedItem
		{
			get
			{
				return GetValue(SelectedItemProperty);
			}
			set
			{
				SetValue(SelectedItemProperty, value);
			}
		}

		/// <summary>
		/// Typed as object, so this control accepts any value and does no type check here.
		/// </summary>
		public static BindableProperty ItemsProperty = BindableProperty.Create("Items",
			typeof(object), typeof(GeneralPicker), null, BindingMode.OneWay);
		public object Items
		{
			get
			{
				return GetValue(ItemsProperty);
			}
			set
			{
				SetValue(ItemsProperty, value);
			}
		}

		/// <summary>
		/// The callback runs only when the value changes, so leaving it at the default null never
		/// sets the inner picker's display binding.
		/// </summary>
		public static BindableProperty ItemDisplayBindingProperty = BindableProperty.Create("ItemDisplayBinding",
			typeof(string), typeof(GeneralPicker), null, BindingMode.OneWay, propertyChanged: bindingPropertyChanged);
		public string ItemDisplayBinding
		{
			get
			{
				return (string)GetValue(ItemDisplayBindingProperty);
			}
			set
			{
				SetValue(ItemDisplayBindingProperty, value);
			}
		}

		public static BindableProperty TitleProperty = BindableProperty.Create("Title",
			typeof(string), typeof(GeneralPicker), null, defaultBindingMode: BindingMode.OneWay);
		public string Title
		{
			get
			{
				return (string)GetValue(TitleProperty);
			}
			set
			{
				SetValue(TitleProperty, value);
			}
		}

		/// <summary>
		/// Builds a Binding from the path, so setting "Name" makes each item display its Name
		/// property.
		/// </summary>
		private static void bindingPropertyChanged(BindableObject bindable, 
			object oldValue, object newValue)
		{
			((GeneralPicker)bindable).CustomPicker.ItemDisplayBinding = new Binding((string)newValue);
		}
	}
}

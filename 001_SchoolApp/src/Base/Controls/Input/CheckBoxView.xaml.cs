/*
 * A checkbox control with Text, IsChecked and IsEnabled as bindable properties. The constructor
 * points the inner StackContent's binding context at the control, so its XAML children bind to
 * these properties.
 */
using SchoolApp.Resx;

namespace SchoolApp.Base.Controls.Input;

public partial class CheckBoxView : ContentView
{
	public static BindableProperty TextProperty =
		BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBoxView));

	/// <summary>
	/// Two-way by default, so changes made on the control flow back to a bound source.
	/// </summary>
	public static BindableProperty IsCheckedProperty =
		BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBoxView), defaultBindingMode: BindingMode.TwoWay);

	public static BindableProperty IsEnabledProperty =
		BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(CheckBoxView), true);

	public CheckBoxView()
	{
		InitializeComponent();

		// Only StackContent is retargeted, so the control's own BindingContext still inherits from
		// its parent.
		StackContent.BindingContext = this;
	}

	public string Text
	{
		get => (string)GetValue(TextProperty);
		set => SetValue(TextProperty, value);
	}

	public bool IsChecked
	{
		get => (bool)GetValue(IsCheckedProperty);
		set => SetValue(IsCheckedProperty, value);
	}

	public bool IsEnabled
	{
		get => (bool)GetValue(IsEnabledProperty);
		set => SetValue(IsEnabledProperty, value);
	}
}

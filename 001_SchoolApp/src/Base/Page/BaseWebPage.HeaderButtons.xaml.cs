/*
 * Adds a navigation flag and a bindable notifications flag to the page, and builds the data
 * template for header buttons. Each button binds its command and text to its item, binds its
 * visibility to the header grid's busy state, and takes its converter and text colour from page or
 * application resources.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Controls.Buttons;
using Syncfusion.Maui.Buttons;
using Microsoft.Maui.Graphics.Text;
using SchoolApp.Base.Controls.Network;
using SchoolApp.Base.Controls;
using SchoolApp.Resx;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Scheduler;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.ListView;

namespace SchoolApp.Base.Page;

public partial class BaseWebPage : ContentPage, INavigatePage
{
	#region CTOR
	public bool IsNavigationAllowed { get; set; } = true;

	#region IsNotificationsEnabled

	/// <summary>
	/// Defaults to true, so notifications stay enabled unless a caller sets this to false.
	/// </summary>
	public static readonly BindableProperty IsNotificationsEnabledProperty =
		BindableProperty.Create(nameof(IsNotificationsEnabled), typeof(bool), typeof(BaseWebPage), true);

	public bool IsNotificationsEnabled
	{
		get => (bool)GetValue(IsNotificationsEnabledProperty);
		set => SetValue(IsNotificationsEnabledProperty, value);
	}

	#endregion IsNotificationsEnabled

	#endregion CTOR

	#region HeaderButtonTemplate

	private DataTemplate CreateHeaderButtonTemplate()
	{
		return new DataTemplate(() =>
		{
			var button = new SfButton
			{
				Background = Brush.Transparent,
				WidthRequest = 40d,
				HeightRequest = 40d,
				Margin = new Thickness(5d),
				CornerRadius = new CornerRadius(10d),
				FontSize = 20d,
				FontFamily = "FASolidFontFamily",
			};

			button.SetBinding(SfButton.CommandProperty, new Binding("Command"));
			// The explicit source makes this path read GridHeaderBase's BindingContext rather than
			// the item's. If BoolInverse is not found, the converter is null.
			button.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsBusy",
				converter: FindStaticResource("BoolInverse") as IValueConverter,
				source: GridHeaderBase));
			button.SetBinding(SfButton.TextProperty, new Binding("Text"));

			// A missing or non-Color resource leaves the button's default text colour.
			if (FindStaticResource("ElementColorOnTopBar") is Color textColor)
				button.TextColor = textColor;

			return button;
		});
	}

	/// <summary>
	/// Page resources win over application resources with the same key. Returns null when neither
	/// has the key.
	/// </summary>
	private object FindStaticResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;

		if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;

		return null;
	}

	#endregion HeaderButtonTemplate
}

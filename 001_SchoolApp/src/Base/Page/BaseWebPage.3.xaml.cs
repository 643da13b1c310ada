using SchoolApp.Base.Components.BaseSearchBar;
using SchoolApp.Base.Icons;
using SchoolApp.Base.Layout;
using SchoolApp.Base.ViewModels;
using SchoolApp.Services;
using SchoolApp.Base.Controls.Buttons;
using Syncfusion.Maui.Buttons;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using SchoolApp.Base.Controls.BaseSearchBar;
using Microsoft.Maui.Graphics.Text;
using SchoolApp.Base.Controls.Network;
using SchoolApp.Base.OfflineMode;
using SchoolApp.Base.Controls.NavigationHelper;
using SchoolApp.Base.Controls;
using SchoolApp.Resx;
using Syncfusion.Maui.Core.Carousel;
using Syncfusion.Maui.DataForm;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Scheduler;
using SchoolApp.Base.Controls.SpecialButtons;
using SchoolApp.Base.Interfaces;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.Scheduler.Internal;
using SchoolApp.Utils;
using static SchoolApp.Base.Layout.TagsLayout;
using static SchoolApp.Models.DTO.SchoolManagement.FormsDtos;
using SchoolApp.Base.Controls.Filter;
using User = SchoolApp.Models.DTO.Information.User;
using Syncfusion.Maui.ImageEditor;
using CommunityToolkit.Maui.Core.Extensions;
using Syncfusion.Maui.ListView;
using FormItem = Syncfusion.Maui.DataForm.FormItem;
using SelectionChangedEventArgs = Syncfusion.Maui.ListView.SelectionChangedEventArgs;
using SchoolApp.Services.SchoolManagement;
using SchoolApp.Models.DTO;

namespace SchoolApp.Base.Page;

public partial class BaseWebPage : ContentPage, INavigatePage
{
	#region CTOR
	public bool IsNavigationAllowed { get; set; } = true;

	#region IsNotificationsEnabled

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

			// Command and Text bind to each item in the header's item source, so every button runs
			// and shows its own action.
			button.SetBinding(SfButton.CommandProperty, new Binding("Command"));
			// Item bindings would resolve against the action item, so source is GridHeaderBase to
			// read the page's IsBusy, inverted to hide the button while loading.
			button.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsBusy",
				converter: FindStaticResource("BoolInverse") as IValueConverter,
				source: GridHeaderBase));
			button.SetBinding(SfButton.TextProperty, new Binding("Text"));

			// Colour is read once when the button is built, not bound; if the key is missing or
			// not a Color, the default text colour stays.
			if (FindStaticResource("ElementColorOnTopBar") is Color textColor)
				button.TextColor = textColor;

			return button;
		});
	}

	/// <summary>
	/// Page resources are searched before application resources, so a page-level key overrides the
	/// app-wide one. Returns null when neither has the key.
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

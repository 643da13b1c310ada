/*
 * Adds a long-press menu for an ExtendedFileStorageModel. The menu is a popup holding Download and
 * Share buttons, and each button runs FileHelper on that model. The popup sits in one static field
 * that all views share, so only one menu is open at a time. After a button's work finishes, the
 * same field is used to dismiss the menu. The ClickCommand, ClickCommandParameter and FileStorage
 * attached properties are only stored on and read from the view through their get/set pairs.
 */
using System;
using System.Windows.Input;
using SchoolApp.Base.Helpers;
using SchoolApp.Models;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using SchoolApp.Resx;

namespace SchoolApp.Base.Effects;

public class ExtendedFileStorageEffect : RoutingEffect
{
	public ExtendedFileStorageEffect()
	{
	}

	#region Properties

	public static readonly BindableProperty ClickCommandProperty =
		BindableProperty.CreateAttached("ClickCommand", typeof(ICommand), typeof(ExtendedFileStorageEffect), null, BindingMode.TwoWay);

	public static readonly BindableProperty ClickCommandParameterProperty =
	BindableProperty.CreateAttached("ClickCommandParameter", typeof(object), typeof(ExtendedFileStorageEffect), null, BindingMode.TwoWay);

	public static readonly BindableProperty FileStorageProperty =
	BindableProperty.CreateAttached("FileStorage", typeof(object), typeof(ExtendedFileStorageEffect), null, BindingMode.TwoWay);

	public static ICommand GetClickCommand(BindableObject view)
	{
		return (ICommand)view.GetValue(ClickCommandProperty);
	}

	public static void SetClickCommand(BindableObject view, ICommand value)
	{
		view.SetValue(ClickCommandProperty, value);
	}

	public static object GetClickCommandParameter(BindableObject view)
	{
		return view.GetValue(ClickCommandParameterProperty);
	}

	public static void SetClickCommandParameter(BindableObject view, object value)
	{
		view.SetValue(ClickCommandParameterProperty, value);
	}

	/// <summary>
	/// A new Command is built on every read. Its parameter is passed straight to ShowPopup, which
	/// expects the tapped item.
	/// </summary>
	public static ICommand LongPressCommand
	{
		get
		{
			return new Command<object>(ShowPopup);
		}
	}

	public static object GetFileStorage(BindableObject view)
	{
		return view.GetValue(FileStorageProperty);
	}

	public static void SetFileStorage(BindableObject view, object value)
	{
		view.SetValue(FileStorageProperty, value);
	}

	/// <summary>
	/// Shared by every view that uses this effect. OnDownload and OnShare dismiss whichever popup
	/// it holds last.
	/// </summary>
	private static SfPopup popupLayout;

	#endregion

	#region Methods

	private static void ShowPopup(object item)
	{
		try
		{
			// When a popup exists and is still open, the press is ignored, so repeated long
			// presses cannot stack menus.
			if (popupLayout == null || !popupLayout.IsOpen)
			{
				StackLayout mainStack = new()
				{
					BackgroundColor = Colors.White
				};

				// An item that is not an ExtendedFileStorageModel gets no buttons. The popup is
				// then still shown, but with a height of 0.
				if (item is ExtendedFileStorageModel model)
				{
					SfButton downloadButton = new SfButton
					{
						Text = ResourceStrings.Download,
						HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Start,
						VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
						HeightRequest = 50,
						FontFamily = Microsoft.Maui.Controls.Application.Current.Resources.MediumFontFamily(),
						Background = Colors.White,
						TextColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["Neutral900Color"],
						Command = DownloadCommand,
						CommandParameter = model,
					};
					mainStack.Children.Add(downloadButton);
				}

				// Uses the same type test as the Download block, so both buttons appear together
				// or neither does.
				if (item is ExtendedFileStorageModel _)
				{
					SfButton shareButton = new SfButton
					{
						Text = ResourceStrings.Share,
						HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Start,
						VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
						HeightRequest = 50,
						FontFamily = Microsoft.Maui.Controls.Application.Current.Resources.MediumFontFamily(),
						Background = Colors.White,
						TextColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["Neutral900Color"],
						Command = ShareCommand,
						CommandParameter = item as ExtendedFileStorageModel
					};
					mainStack.Children.Add(shareButton);
				}

				popupLayout = new SfPopup
				{
					ContentTemplate = new DataTemplate(() => { return mainStack; }),
					ShowHeader = false,
					ShowFooter = false,
					PopupStyle = new PopupStyle
					{
						CornerRadius = 4
					},
					HeightRequest = (mainStack.Children.Count * 50),
					WidthRequest = (App.ScreenWidth / 2),
					Padding = 0,
				};

				popupLayout.Show(false);
			}
		}
		catch (Exception ex)
		{
			Sentry.SentrySdk.ConfigureScope((scope) =>
			{
				scope.SetExtra("item", $"{item.ToString()}");
				Sentry.SentrySdk.CaptureException(ex);
			});
		}
	}

	/// <summary>
	/// Every read creates a new command. Each button captures its command when the button is built
	/// inside ShowPopup.
	/// </summary>
	public static ICommand DownloadCommand => new Command<ExtendedFileStorageModel>(async (model) =>
	{
		await OnDownload(model);
	});

	public static ICommand ShareCommand => new Command<ExtendedFileStorageModel>(async (model) =>
	{
		await OnShare(model);
	});

	static async Task OnDownload(ExtendedFileStorageModel model)
	{
		// The helper lives until the method returns, so it covers both the file operation and the
		// dismissal.
		using var helper = new BusyViewModelHelper();
		if (model != null)
		{
			await FileHelper.DownloadFile(model);
		}
		// The popup is dismissed even when the model is null. The null check covers the case where
		// no popup was ever created.
		popupLayout?.Dismiss();
	}

	static async Task OnShare(ExtendedFileStorageModel model)
	{
		using var helper = new BusyViewModelHelper();
		if (model != null)
		{
			await FileHelper.ShareFile(model);
		}
		popupLayout?.Dismiss();
	}

	#endregion
}

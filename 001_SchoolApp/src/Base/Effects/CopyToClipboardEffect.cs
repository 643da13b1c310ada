/*
 * Copies a bound string to the system clipboard and confirms it with a toast. Views bind the
 * static CopyToClipboardCommand and can set a CommandParameter attached property. Any failure is
 * reported to Sentry with the parameter's text.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using SchoolApp.Base.Session;
using SchoolApp.Resx;

namespace SchoolApp.Base.Effects;

public class CopyToClipboardEffect : RoutingEffect
{
	public CopyToClipboardEffect()
	{
	}

	public static ICommand CopyToClipboardCommand
	{
		get
		{
			// Each read of the property builds a new Command instance, so every binding gets its
			// own command.
			return new Command<object>(CopyToClipboard);
		}
	}

	public static readonly BindableProperty CommandParameterProperty =
		BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(CopyToClipboardEffect), null, BindingMode.TwoWay);

	public static object GetCommandParameter(BindableObject view)
	{
		return view.GetValue(CommandParameterProperty);
	}

	public static void SetCommandParameter(BindableObject view, object value)
	{
		view.SetValue(CommandParameterProperty, value);
	}

	private static async void CopyToClipboard(object copyObject)
	{
		try
		{
			string helperText = null;

			// Any non-string parameter leaves helperText null, so nothing is copied and no toast
			// appears; an empty string is skipped the same way.
			if (copyObject is string textObject)
			{
				helperText = textObject;
			}

			if (!string.IsNullOrEmpty(helperText))
			{
				await Clipboard.SetTextAsync(helperText);
				UserDialogs.Instance.Toast(ResourceStrings.CopiedToClipboard, TimeSpan.FromSeconds(Session.Session.USERDIALOGS_TOAST_DURATION));
			}
		}
		catch (Exception ex)
		{
			Sentry.SentrySdk.ConfigureScope((scope) =>
			{
				scope.SetExtra("text", $"{copyObject.ToString()}");
				Sentry.SentrySdk.CaptureException(ex);
			});
		}
	}
}

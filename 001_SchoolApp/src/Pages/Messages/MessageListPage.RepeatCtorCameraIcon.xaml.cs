/*
 * Builds a centered glyph label in a solid icon font. Its text color comes from a resource looked
 * up on the page first, then on the application; if the color is not found, the label keeps its
 * default color.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Extensions;
using SchoolApp.Base.Page;
using SchoolApp.Resx;
using SchoolApp.ViewModels.Messages;

namespace SchoolApp.Pages.Messages;

public partial class MessageListPage : BasePage
{
	public MessageListPage()
	{
		InitializeComponent();
	}

	private Label CreateCameraIconLabel()
	{
		var label = new Label
		{
			LineHeight = 1.5
		};

		// A resource found under this key but not of type Color is ignored.
		if (TryFindResource("Neutral400Color", out var color) && color is Color textColor)
		{
			label.TextColor = textColor;
		}

		label.FontSize = 21;
		label.VerticalOptions = LayoutOptions.Center;
		label.HorizontalOptions = LayoutOptions.Center;
		label.FontFamily = "FASolidFontFamily";
		label.Text = "\uF030";
		return label;
	}

	/// <summary>
	/// A page-level entry shadows an application-level entry with the same key; on a miss, value is
	/// null and the result is false.
	/// </summary>
	private bool TryFindResource(string key, out object value)
	{
		if (Resources != null && Resources.TryGetValue(key, out value))
		{
			return true;
		}

		if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
		{
			return true;
		}

		value = null;
		return false;
	}
}

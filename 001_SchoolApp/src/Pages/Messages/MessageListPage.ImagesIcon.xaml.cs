/*
 * Builds a data template whose items are each a centered label showing one fixed glyph from the
 * solid icon font, tinted with a neutral color resource if found.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using SchoolApp.Pages.Messages.Templates;

namespace SchoolApp.Pages.Messages;

public partial class MessageListPage : Base.Page.BasePage
{
    private DataTemplate CreateImagesIconTemplate()
    {
        return new DataTemplate(() =>
        {
            var label = new Label
            {
                LineHeight = 1.5,
                FontSize = 21,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = "FASolidFontFamily",
                Text = "\uF302"
            };

            // Page resources win over application ones; comparing with true treats a null
            // Application.Current as not found, keeping the default text color.
            if (Resources.TryGetValue("Neutral400Color", out var color)
                || Application.Current?.Resources.TryGetValue("Neutral400Color", out color) == true)
            {
                label.TextColor = color as Color;
            }

            return label;
        });
    }
}

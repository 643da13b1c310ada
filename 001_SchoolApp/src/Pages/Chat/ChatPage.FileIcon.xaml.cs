/*
 * Builds a centered label for the chat page from fixed font settings, and takes its text color
 * from a resource looked up first on the page and then on the application.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Chat;

public partial class ChatPage : BasePage
{
    private Label CreateFileIconLabel()
    {
        var label = new Label();
        label.SetValue(Label.LineHeightProperty, 1.5);
        // If neither dictionary holds the key, the text color is left unset and the label keeps
        // its default.
        if (TryFindResource("Neutral400Color", out var textColor))
            label.SetValue(Label.TextColorProperty, textColor);
        label.SetValue(Label.FontSizeProperty, 19d);
        label.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
        label.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
        label.SetValue(Label.FontFamilyProperty, "FASolidFontFamily");
        label.SetValue(Label.TextProperty, "\uf15b");
        return label;
    }

    private bool TryFindResource(string key, out object value)
    {
        // Page resources are searched first, so a page entry with the same key wins over the
        // application-wide one.
        if (Resources != null && Resources.TryGetValue(key, out value))
            return true;
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return true;
        // Reached only when both lookups fail; the out value must still be assigned, so null goes
        // with false.
        value = null;
        return false;
    }
}

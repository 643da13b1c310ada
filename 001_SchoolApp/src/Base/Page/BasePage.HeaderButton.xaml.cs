/*
 * Builds transparent header icon buttons and looks up resources, checking the page dictionary
 * before the application's.
 */
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;

namespace SchoolApp.Base.Page;

public partial class BasePage : ContentPage, INavigatePage {
    private View CreateHeaderButton() {
        SfButton button = new SfButton();
        button.Background = Brush.Transparent;
        button.WidthRequest = 40d;
        button.HeightRequest = 40d;
        button.Margin = new Thickness(5d);
        button.CornerRadius = new CornerRadius(10d);
        // Command and Text use relative paths, so they resolve against whatever BindingContext the
        // button inherits.
        button.SetBinding(ButtonBase.CommandProperty, "Command");
        // The source is GridHeaderBase, not the button's own context, so the button hides while
        // the header's model reports IsBusy true.
        button.SetBinding(VisualElement.IsVisibleProperty, new Binding(
            "BindingContext.IsBusy",
            converter: FindStaticResource("BoolInverse") as IValueConverter,
            source: GridHeaderBase));
        button.SetBinding(ButtonBase.TextProperty, "Text");
        button.FontSize = 20d;
        button.FontFamily = "FASolidFontFamily";
        button.SetValue(SfButton.TextColorProperty, FindStaticResource("ElementColorOnTopBar"));
        return button;
    }

    /// <summary>
    /// Returns null when neither dictionary holds the key.
    /// </summary>
    private object FindStaticResource(string key) {
        if (Resources != null && Resources.TryGetValue(key, out object value)) {
            return value;
        }
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
            return value;
        }
        return null;
    }
}

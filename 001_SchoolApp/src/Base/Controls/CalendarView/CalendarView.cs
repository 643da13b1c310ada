/*
 * Builds the top-bar header for a filter selection in code: a bold label showing the selected text
 * beside an icon label, laid out in one horizontal row. The binding paths are relative, so they
 * resolve against the BindingContext the returned view inherits, which needs a FilterModel
 * property.
 */
namespace SchoolApp.Base.Controls.CalendarView;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

public partial class CalendarView : ContentView
{
    // header shown for the filter selection when several items are available
    internal static View LoadFilterSelectionTemplate()
    {
        // Each color lookup casts an application resource, so a missing key or a non-Color value
        // throws here.
        var selectedTextLabel = new Label
        {
            FontSize = 18,
            TextColor = (Color)Application.Current.Resources["ElementColorOnTopBar"],
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FontFamily = "BoldFontFamily"
        };
        selectedTextLabel.SetBinding(Label.TextProperty, "FilterModel.SelectedText");

        var arrowLabel = new Label
        {
            Text = "\uf107",
            FontFamily = "FASolidFontFamily",
            FontSize = 22,
            VerticalOptions = LayoutOptions.Center,
            TextColor = (Color)Application.Current.Resources["ElementColorOnTopBar"],
            Margin = new Thickness(5, 2, 0, 0)
        };
        arrowLabel.SetBinding(VisualElement.IsVisibleProperty, "FilterModel.HasManyItems");

        var filterSelectionLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 0,

            Children =
            {
                selectedTextLabel,
                arrowLabel
            }
        };
        // When HasManyItems is false, the whole row, including the selected text, is hidden.
        filterSelectionLayout.SetBinding(VisualElement.IsVisibleProperty, "FilterModel.HasManyItems");

        return filterSelectionLayout;
    }
}

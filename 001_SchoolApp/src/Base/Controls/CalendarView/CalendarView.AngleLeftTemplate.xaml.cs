/*
 * Builds in code a two-column grid with one icon label in its right column, returned as a
 * template's content.
 */
using Syncfusion.Maui.Scheduler;

namespace SchoolApp.Base.Controls.CalendarView;

public partial class CalendarView : ContentView
{
    object? LoadDataTemplate()
    {
        Grid mainGrid = new Grid();
        mainGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        mainGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        //icon
        Label iconLocation = new Label
        {
            Text = "\uF104",
            FontFamily = "FASolidFontFamily",
            FontSize = 18,
            TextColor = (Color)Application.Current!.Resources["ElementColorOnPrimary"],
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(4, 0, 0, 0)
        };
        // Column 1 is the right of two equal star columns, so with Start alignment the icon sits
        // at the left edge of the right half.
        Grid.SetColumn(iconLocation, 1);
        mainGrid.Children.Add(iconLocation);
        return mainGrid;
    }
}

/*
 * Builds the calendar view's item template: a two-column grid whose left column holds one
 * right-aligned icon label.
 */
#pragma warning disable CS8618 // Non-nullable field must contain a value when exiting constructor.
#pragma warning disable CA1822 // Mark members as static

namespace SchoolApp.Base.Controls.CalendarView;

public partial class CalendarView
{
	private static DataTemplate CreateChevronItemTemplate() => new(() =>
	{
		var grid = new Grid
		{
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star)
			}
		};

		var chevron = new Label
		{
			Text = "\uF105",
			FontFamily = "FASolidFontFamily",
			FontSize = 18,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Center,
			Margin = new Thickness(0, 0, 4, 0)
		};

		// If no app, resource or Color value is found, the label keeps its default text color.
		if (Application.Current?.Resources.TryGetValue("ElementColorOnPrimary", out var color) == true && color is Color textColor)
			chevron.TextColor = textColor;

		// With two equal columns, a 200-wide item gives each column 100, so the icon ends 4 units
		// left of the centre.
		Grid.SetColumn(chevron, 0);
		grid.Children.Add(chevron);

		return grid;
	});
}

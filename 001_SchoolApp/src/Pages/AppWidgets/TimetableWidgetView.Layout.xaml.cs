/*
 * Builds the timetable widget in code: a title and see-all button sit above an Items list, with a
 * NoItemsText message in the same cell, shown according to HasItems passed through BoolInverse.
 */
namespace SchoolApp.Pages.AppWidgets;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Resx;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.ListView;

/// <summary>
/// Class to display the timetable widget.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TimetableWidgetView : ContentView, IWidgetView
{
	/// <summary>
	/// Auto-height row shared by the list and the empty message.
	/// </summary>
	private RowDefinition ListRow;
	private SfListView listView;

	private static object GetResource(string key)
	{
		return Application.Current.Resources[key];
	}

	private void InitializeComponent()
	{
		var grid = new Grid();
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

		this.ListRow = new RowDefinition { Height = GridLength.Auto };
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		grid.RowDefinitions.Add(this.ListRow);

		var titleLabel = new Label
		{
			Margin = new Thickness(16, 0, 0, 0),
			Text = ResourceStrings.Timetable,
			FontFamily = "BoldFontFamily",
			TextColor = (Color)GetResource("Neutral800Color"),
			FontSize = 16,
			VerticalTextAlignment = TextAlignment.Center,
			VerticalOptions = LayoutOptions.Center,
		};
		Grid.SetColumn(titleLabel, 0);
		grid.Children.Add(titleLabel);

		var seeAllButton = new SfButton
		{
			Text = ResourceStrings.AllTimetable,
			HorizontalOptions = LayoutOptions.End,
			Padding = new Thickness(8),
			TextColor = (Color)GetResource("Primary400Color"),
			FontFamily = "MediumFontFamily",
			FontSize = 14,
			Background = Brush.Transparent,
			VerticalOptions = LayoutOptions.Center,
		};
		seeAllButton.SetBinding(SfButton.CommandProperty, "SeeAllCommand");
		Grid.SetColumn(seeAllButton, 1);
		grid.Children.Add(seeAllButton);

		this.listView = new SfListView
		{
			StyleId = "listView",
			AutoFitMode = AutoFitMode.DynamicHeight,
			SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Multiple,
			SelectionBackground = Brush.Transparent,
			ItemTemplate = new DataTemplate(this.CreateItemView),
		};
		this.listView.SetBinding(SfListView.ItemsSourceProperty, "Items");
		Grid.SetRow(this.listView, 1);
		Grid.SetColumnSpan(this.listView, 2);
		grid.Children.Add(this.listView);

		var emptyLayout = new StackLayout
		{
			Padding = new Thickness(0),
		};
		emptyLayout.SetBinding(
			VisualElement.IsVisibleProperty,
			new Binding("HasItems", converter: (IValueConverter)GetResource("BoolInverse")));
		Grid.SetRow(emptyLayout, 1);
		Grid.SetColumnSpan(emptyLayout, 2);

		var noItemsLabel = new Label
		{
			HorizontalOptions = LayoutOptions.Center,
			FontSize = 16,
			FontFamily = "MediumFontFamily",
			TextColor = (Color)GetResource("Neutral400Color"),
		};
		noItemsLabel.SetBinding(Label.TextProperty, "NoItemsText");
		emptyLayout.Children.Add(noItemsLabel);
		grid.Children.Add(emptyLayout);

		this.Content = grid;
	}
}

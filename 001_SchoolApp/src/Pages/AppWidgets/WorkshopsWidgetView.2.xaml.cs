#pragma warning disable CA1416, CA1419, CS0162, CS8524
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Localization;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.ListView;
namespace SchoolApp.Pages.AppWidgets
{
	public partial class WorkshopsWidgetView : global::Microsoft.Maui.Controls.ContentView, global::SchoolApp.Pages.AppWidget.IWidgetView
	{
		/// <summary>
		/// Both rows share row 1, so the empty note overlays the list and shows only when HasItems
		/// is false.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("ListRow")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("listView")]
		[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		private void InitializeComponent()
		{
			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			ListRow = new RowDefinition { Height = GridLength.Auto };
			grid.RowDefinitions.Add(ListRow);

			var titleLabel = new Label();
			titleLabel.SetValue(Grid.ColumnProperty, 0);
			titleLabel.SetValue(View.MarginProperty, new Thickness(16.0, 0.0, 0.0, 0.0));
			titleLabel.SetValue(Label.TextProperty, LocalizationHelper.SelectedWorkshops);
			titleLabel.SetValue(Label.FontFamilyProperty, "BoldFontFamily");
			titleLabel.SetValue(Label.TextColorProperty, GetStaticResource("Neutral800Color"));
			titleLabel.SetValue(Label.FontSizeProperty, 16.0);
			titleLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
			titleLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
			grid.Children.Add(titleLabel);

			var seeAllButton = new SfButton();
			seeAllButton.SetValue(Grid.ColumnProperty, 1);
			seeAllButton.SetValue(global::Syncfusion.Maui.Core.ButtonBase.TextProperty, LocalizationHelper.AllWorkshops);
			seeAllButton.SetBinding(global::Syncfusion.Maui.Core.ButtonBase.CommandProperty, new Binding("SeeAllCommand"));
			seeAllButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
			seeAllButton.SetValue(global::Syncfusion.Maui.Core.ButtonBase.PaddingProperty, new Thickness(8.0));
			seeAllButton.SetValue(SfButton.TextColorProperty, GetStaticResource("Primary400Color"));
			seeAllButton.SetValue(global::Syncfusion.Maui.Core.ButtonBase.FontFamilyProperty, "MediumFontFamily");
			seeAllButton.SetValue(global::Syncfusion.Maui.Core.ButtonBase.FontSizeProperty, 14.0);
			seeAllButton.SetValue(SfButton.BackgroundProperty, Brush.Transparent);
			seeAllButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
			grid.Children.Add(seeAllButton);

			listView = new SfListView { StyleId = "listView" };
			listView.SetValue(Grid.RowProperty, 1);
			listView.SetValue(Grid.ColumnSpanProperty, 2);
			listView.SetBinding(SfListView.ItemsSourceProperty, new Binding("Items"));
			listView.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.Height);
			listView.SetValue(SfListView.SelectionModeProperty, global::Syncfusion.Maui.ListView.SelectionMode.None);
			listView.SetBinding(SfListView.SelectedItemProperty, new Binding("SelectedItem"));
			listView.SetValue(SfListView.SelectionBackgroundProperty, Brush.Transparent);
			var itemTemplate = new DataTemplate();
			var itemTemplateLoader = new ItemTemplateLoader();
			itemTemplateLoader.parentValues = new object[] { itemTemplate, listView, grid, this };
			itemTemplateLoader.root = this;
			itemTemplate.LoadTemplate = new Func<object>(itemTemplateLoader.LoadDataTemplate);
			listView.SetValue(SfListView.ItemTemplateProperty, itemTemplate);
			grid.Children.Add(listView);

			var emptyLayout = new StackLayout();
			emptyLayout.SetValue(Grid.RowProperty, 1);
			emptyLayout.SetValue(Grid.ColumnSpanProperty, 2);
			emptyLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasItems", converter: (IValueConverter)GetStaticResource("BoolInverse")));
			emptyLayout.SetValue(Layout.PaddingProperty, new Thickness(0.0));

			var emptyLabel = new Label();
			emptyLabel.SetBinding(Label.TextProperty, new Binding("NoItemsText"));
			emptyLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
			emptyLabel.SetValue(Label.FontSizeProperty, 16.0);
			emptyLabel.SetValue(Label.FontFamilyProperty, "MediumFontFamily");
			emptyLabel.SetValue(Label.TextColorProperty, GetStaticResource("Neutral400Color"));
			emptyLayout.Children.Add(emptyLabel);
			grid.Children.Add(emptyLayout);

			Content = grid;
		}

		/// <summary>
		/// Looks in this view's own resources first, then falls back to the application's
		/// resources; the indexer there throws KeyNotFoundException if neither holds the key.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
#pragma warning restore CA1416, CA1419, CS0162, CS8524

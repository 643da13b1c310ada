/*
 * Builds the workshops widget in code: a header row with a localized title and a "see all" button,
 * a list of workshop rows, and an empty-state message in the same cell as the list.
 * InitializeComponent assembles the outer grid and stores the list in listView. The list's
 * DataTemplate calls CreateWorkshopItemView once per row, and that method reads the list's
 * BindingContext to reach the widget's commands. Colors and converters are looked up by key:
 * GetStaticResource checks this view and then the application, while FindResource also walks the
 * parent chain and returns null when a key is missing.
 */
#pragma warning disable CA1416, CA1419, CS0162, CS8524
using System;
using FFImageLoading.Maui;
using Microsoft.Maui.Controls.Shapes;
using SchoolApp.Resx;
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
		private RowDefinition ListRow;
		private SfListView listView;

		/// <summary>
		/// Sets up a two-column grid. Column 0 (star) takes whatever width column 1 (auto, sized to
		/// the button) leaves. Row 0 holds the header, and row 1 holds both the list and the
		/// empty-state layout.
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
			var itemTemplate = new DataTemplate(CreateWorkshopItemView);
			listView.SetValue(SfListView.ItemTemplateProperty, itemTemplate);
			grid.Children.Add(listView);

			var emptyLayout = new StackLayout();
			emptyLayout.SetValue(Grid.RowProperty, 1);
			emptyLayout.SetValue(Grid.ColumnSpanProperty, 2);
			emptyLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasItems", converter: (IValueConverter)GetStaticResource("BoolInverse")));
			emptyLayout.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Thickness(0.0));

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
		/// Checks this view's own dictionary first, then indexes the application dictionary
		/// directly. Unlike FindResource, it does not walk the parent chain and does not fall back
		/// to null.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}

		/// <summary>
		/// Walks upward from this view through each parent that is a VisualElement and returns the
		/// first match it finds. It then tries the application resources and returns null if the
		/// key is still not found. Callers cast the result with "as", so a missing color becomes
		/// null rather than an exception.
		/// </summary>
		private object FindResource(string key)
		{
			for (Element element = this; element != null; element = element.Parent)
			{
				if (element is VisualElement visualElement && visualElement.Resources.TryGetValue(key, out var value))
					return value;
			}

			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
				return appValue;

			return null;
		}

		/// <summary>
		/// Builds one row view and is called by the DataTemplate for each item, so every binding
		/// path except the tap command's resolves against that item. With a 283-unit-wide row, the
		/// 3-unit separator leaves 280, which the 2*:9* columns split into about 50.9 and 229.1.
		/// </summary>
		private View CreateWorkshopItemView()
		{
			// Looked up once per row and shared by every visibility binding that needs to hide a
			// field when it has no value.
			var availabilityToBool = FindResource("AvailabilityToBool") as IValueConverter;

			var grid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
					new ColumnDefinition(new GridLength(3)),
					new ColumnDefinition(new GridLength(9, GridUnitType.Star))
				},
				RowDefinitions =
				{
					new RowDefinition(new GridLength(1)),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(new GridLength(1))
				}
			};

			var tapGesture = new TapGestureRecognizer();
			// The row's BindingContext is the item, so the command is reached through the list's
			// BindingContext instead. The "." parameter passes the tapped item itself to that
			// command.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectItemCommand", source: listView));
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			grid.GestureRecognizers.Add(tapGesture);

			var topLine = new BoxView
			{
				HorizontalOptions = LayoutOptions.Fill,
				HeightRequest = 1,
				BackgroundColor = FindResource("Neutral50Color") as Color
			};
			Grid.SetColumnSpan(topLine, 3);
			Grid.SetRow(topLine, 0);
			grid.Children.Add(topLine);

			// The image spans all three columns and is added before the text stacks, so it renders
			// behind them.
			var backgroundImage = new CachedImage
			{
				DownsampleToViewSize = true,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Fill,
				Aspect = Aspect.AspectFit
			};
			Grid.SetColumnSpan(backgroundImage, 3);
			Grid.SetRow(backgroundImage, 1);
			backgroundImage.SetBinding(CachedImage.SourceProperty, new Binding("BackgroundImageSource"));
			backgroundImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("BackgroundImageSource", converter: availabilityToBool));
			grid.Children.Add(backgroundImage);

			// Added after the image, so it sits on top of it. The 0.8 opacity tints the image
			// while still letting it show through. It uses the same visibility binding, so the
			// cover appears only together with the image.
			var backgroundCover = new BoxView
			{
				BackgroundColor = FindResource("Primary25Color") as Color,
				Opacity = 0.8,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			Grid.SetColumnSpan(backgroundCover, 3);
			Grid.SetRow(backgroundCover, 1);
			backgroundCover.SetBinding(VisualElement.IsVisibleProperty, new Binding("BackgroundImageSource", converter: availabilityToBool));
			grid.Children.Add(backgroundCover);

			// These start, end and duration labels stack vertically in the narrow left column.
			var timeStack = new StackLayout
			{
				Margin = new Thickness(0, 16, 0, 16),
				HorizontalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(timeStack, 0);
			Grid.SetRow(timeStack, 1);

			var startTimeLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(0, 0, 0, 4),
				FontSize = 16,
				FontFamily = "BoldFontFamily",
				TextColor = FindResource("Neutral800Color") as Color
			};
			startTimeLabel.SetBinding(Label.TextProperty, new Binding("StartTimeString"));
			timeStack.Children.Add(startTimeLabel);

			var endTimeLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(0, 0, 0, 4),
				FontSize = 12,
				FontFamily = "RegularFontFamily",
				TextColor = FindResource("Neutral400Color") as Color
			};
			endTimeLabel.SetBinding(Label.TextProperty, new Binding("EndTimeString"));
			timeStack.Children.Add(endTimeLabel);

			var durationLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 12,
				FontFamily = "RegularFontFamily",
				TextColor = FindResource("Neutral400Color") as Color
			};
			durationLabel.SetBinding(Label.TextProperty, new Binding("Duration"));
			timeStack.Children.Add(durationLabel);
			grid.Children.Add(timeStack);

			// With a Fill layout and a 3-unit column, the separator fills that column, and its
			// 16-unit top and bottom margins keep it shorter than the row.
			var separator = new BoxView
			{
				Margin = new Thickness(0, 16, 0, 16),
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				CornerRadius = new CornerRadius(1),
				BackgroundColor = FindResource("Primary100Color") as Color
			};
			Grid.SetColumn(separator, 1);
			Grid.SetRow(separator, 1);
			grid.Children.Add(separator);

			var detailsStack = new StackLayout
			{
				Margin = new Thickness(12, 16, 0, 16)
			};
			Grid.SetColumn(detailsStack, 2);
			Grid.SetRow(detailsStack, 1);

			// The name and the icon share this grid's single cell. The icon is aligned to the end,
			// so it sits at the right edge, over the name's row.
			var titleGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Fill,
				Margin = new Thickness(0, 0, 0, 8)
			};

			var nameLabel = new Label
			{
				FontSize = 16,
				FontFamily = "MediumFontFamily",
				TextColor = FindResource("Neutral800Color") as Color
			};
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
			titleGrid.Children.Add(nameLabel);

			var videoConferenceIcon = new Label
			{
				Text = "\uF03D",
				FontFamily = "FASolidFontFamily",
				FontSize = 12,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				TextColor = FindResource("Neutral800Color") as Color,
				Margin = new Thickness(0, 0, 16, 0)
			};
			videoConferenceIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasVideoConference"));
			titleGrid.Children.Add(videoConferenceIcon);
			detailsStack.Children.Add(titleGrid);

			var topicLabel = new Label();
			topicLabel.SetBinding(Label.TextProperty, new Binding("Topic"));
			topicLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Topic", converter: availabilityToBool));
			detailsStack.Children.Add(topicLabel);

			// Two equal columns put teacher and place side by side. Each half hides independently
			// when its value is empty.
			var infoGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Star)
				}
			};

			var teacherStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			Grid.SetColumn(teacherStack, 0);
			teacherStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Teacher", converter: availabilityToBool));
			teacherStack.Children.Add(new Label
			{
				Text = "\uF007",
				FontFamily = "FASolidFontFamily",
				FontSize = 15,
				VerticalOptions = LayoutOptions.Center,
				TextColor = FindResource("Neutral400Color") as Color
			});
			var teacherLabel = new Label
			{
				Margin = new Thickness(4, 0, 8, 0),
				VerticalOptions = LayoutOptions.Center,
				FontSize = 12,
				TextColor = FindResource("Neutral800Color") as Color,
				FontFamily = "RegularFontFamily"
			};
			teacherLabel.SetBinding(Label.TextProperty, new Binding("Teacher"));
			teacherStack.Children.Add(teacherLabel);
			infoGrid.Children.Add(teacherStack);

			var placeStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			Grid.SetColumn(placeStack, 1);
			placeStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Place", converter: availabilityToBool));
			placeStack.Children.Add(new Label
			{
				Text = "\uF3C5",
				FontFamily = "FASolidFontFamily",
				FontSize = 15,
				VerticalOptions = LayoutOptions.Center,
				TextColor = FindResource("Neutral400Color") as Color
			});
			var placeLabel = new Label
			{
				Margin = new Thickness(4, 0, 8, 0),
				FontSize = 12,
				VerticalOptions = LayoutOptions.Center,
				TextColor = FindResource("Neutral800Color") as Color,
				FontFamily = "RegularFontFamily"
			};
			placeLabel.SetBinding(Label.TextProperty, new Binding("Place"));
			placeStack.Children.Add(placeLabel);
			infoGrid.Children.Add(placeStack);
			detailsStack.Children.Add(infoGrid);

			// Each badge's visibility comes from a boolean on the item, so the badges that are
			// present pack to the left in the order homework, files, presence.
			var badgeStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			badgeStack.Children.Add(CreateBadge(new Label
			{
				Text = ResourceStrings.Homework_Abbr,
				FontFamily = "MediumFontFamily",
				FontSize = 12,
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = FindResource("Primary400Color") as Color
			}, "HasHomework"));
			badgeStack.Children.Add(CreateBadge(new Label
			{
				Text = "\uF0C6",
				FontFamily = "FASolidFontFamily",
				FontSize = 12,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = FindResource("Primary400Color") as Color
			}, "HasFiles"));
			badgeStack.Children.Add(CreateBadge(new Label
			{
				Text = "\uF4FC",
				FontFamily = "FASolidFontFamily",
				FontSize = 12,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = FindResource("Primary400Color") as Color
			}, "HasPresence"));
			detailsStack.Children.Add(badgeStack);
			grid.Children.Add(detailsStack);

			var bottomLine = new BoxView
			{
				HorizontalOptions = LayoutOptions.Fill,
				HeightRequest = 1,
				BackgroundColor = FindResource("Neutral50Color") as Color
			};
			Grid.SetColumnSpan(bottomLine, 3);
			Grid.SetRow(bottomLine, 2);
			grid.Children.Add(bottomLine);

			return grid;
		}

		/// <summary>
		/// Wraps a label in a borderless rounded pill and binds its visibility to the given item
		/// property path. The path is resolved against the row's item, not the widget.
		/// </summary>
		private Border CreateBadge(Label content, string visibilityPath)
		{
			var badge = new Border
			{
				Padding = new Thickness(10, 5),
				BackgroundColor = FindResource("Primary25Color") as Color,
				StrokeThickness = 0,
				StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(12) },
				Margin = new Thickness(0, 8, 8, 0),
				Content = content
			};
			badge.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));
			return badge;
		}
	}
}
#pragma warning restore CA1416, CA1419, CS0162, CS8524

/*
 * Builds, in code, the row layout a list uses for each timetable entry of this widget view.
 * CreateItemTemplate hands CreateItemView to the list as a template factory. CreateItemView
 * assembles a three-row grid: separators, an optional background image under a tinted overlay, a
 * time column, a thin divider and a details column, with status chips made by CreateBadge and
 * CreateBadgeIcon. Every colour and converter is fetched by key through LookupResource, which
 * checks this view's resources before the application's. Content comes from bindings on each row's
 * data item, while taps go to a command on the list's own binding context.
 */
using CommunityToolkit.Maui.Extensions;
using FFImageLoading.Maui;
using Microsoft.Maui.Controls.Shapes;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Resx;

namespace SchoolApp.Pages.AppWidgets;

public partial class TimetableWidgetView : ContentView, IWidgetView
{
    /// <summary>
    /// Passing the method as the factory means the list calls CreateItemView for each realized row,
    /// so each row gets its own view tree rather than sharing controls.
    /// </summary>
    private DataTemplate CreateItemTemplate() => new DataTemplate(CreateItemView);

    private View CreateItemView()
    {
        // The width is split 2:9 around a fixed 3-unit divider column; with 223 units available, 3
        // go to the divider and the other 220 give 40 to the time column and 180 to the details.
        // Rows 0 and 2 are 1 unit high for the separators, and row 1 sizes to its content.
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

        var tap = new TapGestureRecognizer();
        // The command lives on the BindingContext of listView, not on the row's item, so this
        // binding uses listView as its source; the item reaches the command only through the
        // parameter below.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectItemCommand", source: listView));
        // Path "." passes the row's whole data item as the command parameter, which tells the
        // command which entry was tapped.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        // Attached to the outer grid, so the whole row, separators and background included,
        // responds to the tap.
        grid.GestureRecognizers.Add(tap);

        var topSeparator = new BoxView
        {
            HorizontalOptions = LayoutOptions.Fill,
            HeightRequest = 1,
            BackgroundColor = ResourceColor("Neutral50Color")
        };
        Grid.SetColumnSpan(topSeparator, 3);
        Grid.SetRow(topSeparator, 0);
        grid.Children.Add(topSeparator);

        // Added before the overlay and the content so it is drawn beneath them. It spans all three
        // columns of the middle row and is aligned to the end, with AspectFit keeping its
        // proportions and downsampling decoding it at the view's size.
        var backgroundImage = new CachedImage
        {
            DownsampleToViewSize = true,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Fill,
            Aspect = Aspect.AspectFit
        };
        Grid.SetColumnSpan(backgroundImage, 3);
        Grid.SetRow(backgroundImage, 1);
        backgroundImage.SetBinding(CachedImage.SourceProperty, "BackgroundImageSource");
        // Visibility passes BackgroundImageSource through the resource converter keyed
        // AvailabilityToBool, the same binding the overlay uses, so image and overlay show or hide
        // together.
        backgroundImage.SetBinding(VisualElement.IsVisibleProperty, "BackgroundImageSource", converter: ResourceConverter("AvailabilityToBool"));
        grid.Children.Add(backgroundImage);

        // Semi-transparent tint in the same cell as the image; at opacity 0.8 the image shows only
        // faintly behind the row text.
        var backgroundOverlay = new BoxView
        {
            BackgroundColor = ResourceColor("Primary25Color"),
            Opacity = 0.8,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        Grid.SetColumnSpan(backgroundOverlay, 3);
        Grid.SetRow(backgroundOverlay, 1);
        backgroundOverlay.SetBinding(VisualElement.IsVisibleProperty, "BackgroundImageSource", converter: ResourceConverter("AvailabilityToBool"));
        grid.Children.Add(backgroundOverlay);

        // The vertical margins of 16 match those of detailsStack and the divider, so the three
        // line up inside the middle row.
        var timeStack = new StackLayout
        {
            Margin = new Thickness(0, 16, 0, 16),
            HorizontalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(timeStack, 0);
        Grid.SetRow(timeStack, 1);

        var startLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(0, 0, 0, 4),
            FontSize = 16,
            FontFamily = "BoldFontFamily",
            TextColor = ResourceColor("Neutral800Color")
        };
        startLabel.SetBinding(Label.TextProperty, "StartTimeString");
        timeStack.Children.Add(startLabel);

        var endLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(0, 0, 0, 4),
            FontSize = 12,
            FontFamily = "RegularFontFamily",
            TextColor = ResourceColor("Neutral400Color")
        };
        endLabel.SetBinding(Label.TextProperty, "EndTimeString");
        timeStack.Children.Add(endLabel);

        var durationLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            FontSize = 12,
            FontFamily = "RegularFontFamily",
            TextColor = ResourceColor("Neutral400Color")
        };
        durationLabel.SetBinding(Label.TextProperty, "Duration");
        timeStack.Children.Add(durationLabel);
        grid.Children.Add(timeStack);

        // Fills the 3-unit middle column; its vertical margins of 16 keep the line level with the
        // stacks beside it rather than touching the separators.
        var divider = new BoxView
        {
            Margin = new Thickness(0, 16, 0, 16),
            VerticalOptions = LayoutOptions.Fill,
            HorizontalOptions = LayoutOptions.Fill,
            CornerRadius = new CornerRadius(1),
            BackgroundColor = ResourceColor("Primary100Color")
        };
        Grid.SetColumn(divider, 1);
        Grid.SetRow(divider, 1);
        grid.Children.Add(divider);

        var detailsStack = new StackLayout
        {
            Margin = new Thickness(12, 16, 0, 16)
        };
        Grid.SetColumn(detailsStack, 2);
        Grid.SetRow(detailsStack, 1);

        // Name and conference marker share the single cell of this grid; the marker is pushed to
        // the end with a 16-unit right margin while the name starts at the left.
        var header = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            Margin = new Thickness(0, 0, 0, 8)
        };

        var nameLabel = new Label
        {
            FontSize = 16,
            FontFamily = "MediumFontFamily",
            TextColor = ResourceColor("Neutral800Color")
        };
        nameLabel.SetBinding(Label.TextProperty, "Name");
        header.Children.Add(nameLabel);

        var videoIcon = new Label
        {
            Text = "\uF03D",
            FontFamily = "FASolidFontFamily",
            FontSize = 12,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            TextColor = ResourceColor("Neutral800Color"),
            Margin = new Thickness(0, 0, 16, 0)
        };
        // Bound straight to HasVideoConference without a converter, so that property supplies the
        // visibility value directly.
        videoIcon.SetBinding(VisualElement.IsVisibleProperty, "HasVideoConference");
        header.Children.Add(videoIcon);
        detailsStack.Children.Add(header);

        var topicLabel = new Label();
        topicLabel.SetBinding(Label.TextProperty, "Topic");
        // The topic label is hidden through the AvailabilityToBool converter applied to the same
        // Topic value it displays.
        topicLabel.SetBinding(VisualElement.IsVisibleProperty, "Topic", converter: ResourceConverter("AvailabilityToBool"));
        detailsStack.Children.Add(topicLabel);

        // Two equal star columns put the teacher on the left half and the place on the right half
        // of the details column.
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
        // The whole teacher group, icon included, hides according to Teacher passed through the
        // converter; placeStack below does the same with Place.
        teacherStack.SetBinding(VisualElement.IsVisibleProperty, "Teacher", converter: ResourceConverter("AvailabilityToBool"));
        teacherStack.Children.Add(new Label
        {
            Text = "\uF007",
            FontFamily = "FASolidFontFamily",
            FontSize = 15,
            VerticalOptions = LayoutOptions.Center,
            TextColor = ResourceColor("Neutral400Color")
        });
        var teacherLabel = new Label
        {
            Margin = new Thickness(4, 0, 8, 0),
            VerticalOptions = LayoutOptions.Center,
            FontSize = 12,
            TextColor = ResourceColor("Neutral800Color"),
            FontFamily = "RegularFontFamily",
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        teacherLabel.SetBinding(Label.TextProperty, "Teacher");
        teacherStack.Children.Add(teacherLabel);
        infoGrid.Children.Add(teacherStack);

        var placeStack = new StackLayout { Orientation = StackOrientation.Horizontal };
        Grid.SetColumn(placeStack, 1);
        placeStack.SetBinding(VisualElement.IsVisibleProperty, "Place", converter: ResourceConverter("AvailabilityToBool"));
        placeStack.Children.Add(new Label
        {
            Text = "\uF3C5",
            FontFamily = "FASolidFontFamily",
            FontSize = 15,
            VerticalOptions = LayoutOptions.Center,
            TextColor = ResourceColor("Neutral400Color")
        });
        var placeLabel = new Label
        {
            Margin = new Thickness(4, 0, 8, 0),
            FontSize = 12,
            VerticalOptions = LayoutOptions.Center,
            TextColor = ResourceColor("Neutral800Color"),
            FontFamily = "RegularFontFamily",
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        placeLabel.SetBinding(Label.TextProperty, "Place");
        placeStack.Children.Add(placeLabel);
        infoGrid.Children.Add(placeStack);
        detailsStack.Children.Add(infoGrid);

        // Chips flow left to right and each hides on its own, so the row shows only the chips
        // whose flags are true.
        var badgeStack = new StackLayout { Orientation = StackOrientation.Horizontal };

        // Homework uses the localized abbreviation text rather than a glyph, but matches the size
        // and colour of CreateBadgeIcon's labels so all chips look alike.
        var homeworkLabel = new Label
        {
            Text = ResourceStrings.Homework_Abbr,
            FontFamily = "MediumFontFamily",
            FontSize = 12,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = ResourceColor("Primary400Color")
        };
        badgeStack.Children.Add(CreateBadge("HasHomework", homeworkLabel));
        badgeStack.Children.Add(CreateBadge("HasFiles", CreateBadgeIcon("\uF0C6")));
        badgeStack.Children.Add(CreateBadge("HasPresence", CreateBadgeIcon("\uF4FC")));
        detailsStack.Children.Add(badgeStack);
        grid.Children.Add(detailsStack);

        // Mirrors the top separator in row 2; together the two 1-unit rows frame each entry.
        var bottomSeparator = new BoxView
        {
            HorizontalOptions = LayoutOptions.Fill,
            HeightRequest = 1,
            BackgroundColor = ResourceColor("Neutral50Color")
        };
        Grid.SetColumnSpan(bottomSeparator, 3);
        Grid.SetRow(bottomSeparator, 2);
        grid.Children.Add(bottomSeparator);

        return grid;
    }

    /// <summary>
    /// Wraps a label in a rounded, borderless chip whose visibility binds to visibilityPath on the
    /// row's item with no converter, so that property must supply the visibility value itself. The
    /// right margin of 8 spaces neighbouring chips, and the top margin of 8 separates them from the
    /// info row.
    /// </summary>
    private Border CreateBadge(string visibilityPath, Label content)
    {
        var badge = new Border
        {
            Padding = new Thickness(10, 5),
            BackgroundColor = ResourceColor("Primary25Color"),
            StrokeThickness = 0,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(12, 12, 12, 12) },
            Margin = new Thickness(0, 8, 8, 0),
            Content = content
        };
        badge.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
        return badge;
    }

    /// <summary>
    /// Builds a chip label from a glyph in FASolidFontFamily, sized and coloured like the homework
    /// label.
    /// </summary>
    private Label CreateBadgeIcon(string glyph)
    {
        return new Label
        {
            Text = glyph,
            FontFamily = "FASolidFontFamily",
            FontSize = 12,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = ResourceColor("Primary400Color")
        };
    }

    /// <summary>
    /// Looks in this view's own Resources first, then in the application's, so a local entry
    /// overrides an app-wide one. It returns null when neither holds the key or when
    /// Application.Current is null.
    /// </summary>
    private object LookupResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    /// <summary>
    /// The as cast yields null rather than throwing when the key is missing or names a resource of
    /// another type, so a wrong key leaves the property set to null instead of failing during
    /// construction; ResourceConverter below behaves the same way.
    /// </summary>
    private Color ResourceColor(string key) => LookupResource(key) as Color;

    private IValueConverter ResourceConverter(string key) => LookupResource(key) as IValueConverter;
}

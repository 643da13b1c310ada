/*
 * Builds a widget that lists workshops, with colors and a background picked from app settings, and
 * with each list row built in code rather than in XAML. The constructor reads the base URL and
 * settings, sets the background image source and several color properties, and installs
 * CreateWorkshopItemView as the list's item template. Each time the list needs a row, it calls
 * that factory. The factory builds a grid of time, title, details and badges, binds them to the
 * row's item, and takes its colors and converter from FindResource. CreateBadge adds the
 * pill-shaped indicators at the bottom of each row.
 */
using FFImageLoading.Maui;
using Microsoft.Maui.Controls.Shapes;
using Sentry;
using SchoolApp.Base;
using SchoolApp.Base.Config;
using SchoolApp.Models;
using SchoolApp.Pages.AppView;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Resx;

namespace SchoolApp.Pages.AppWidgets;

public partial class WorkshopsWidgetView : ContentView, IWidgetView
{
    public WorkshopsWidgetView()
    {
        // The base URL is read before the view is built, because the background image check below
        // needs it.
        var baseUrl = Repository.BaseUrls.Read();

        // InitializeComponent must run first, because listView, BackgroundImage and
        // BackgroundImageCover are XAML-named elements that only exist after it runs.
        InitializeComponent();
        // The template factory runs once for every row the list creates, so FindResource and all
        // the bindings are redone per row.
        listView.ItemTemplate = new DataTemplate(CreateWorkshopItemView);
        var colorSecondary = ConfigManager.AppSettings.CustomColorSecondary;
        // With no secondary color set, this whole block is skipped: the background keeps its XAML
        // state and the Primary25/Primary100 colors are left unchanged.
        if (colorSecondary != null)
        {
            // The configured value is passed through HexConverterToString first; Color.FromRgba
            // below then parses the result and appends an alpha suffix to it.
            colorSecondary = CommonRepository.HexConverterToString(colorSecondary);
            // The background is shown only if the combined base URL and image setting form a
            // well-formed absolute URI; otherwise the image and its cover are hidden below.
            if (Uri.IsWellFormedUriString(baseUrl + ConfigManager.AppSettings.BackgroundImage, UriKind.Absolute))
            {
                BackgroundImageSource = baseUrl + ConfigManager.AppSettings.BackgroundImage;
                if (ConfigManager.AppSettings.Theme.Equals("custom"))
                {

                    // Color.FromRgba reads an eight-digit hex string as red, green, blue, then
                    // alpha, so the suffix added at the end becomes the alpha channel.
                    Primary25Color = Color.FromRgba(colorSecondary + "CC");

                    Primary100Color = Color.FromRgba(colorSecondary + "CC");
                }
                else
                {
                    // Non-custom themes ignore the secondary color here and use these fixed RGB
                    // values instead.
                    Primary25Color = Color.FromRgb(226, 232, 239);
                    Primary100Color = Color.FromRgb(201, 212, 223);
                }
            }
            else
            {
                BackgroundImage.IsVisible = false;
                BackgroundImageCover.IsVisible = false;
            }
        } 
        
        // The "nitrich2" theme keeps its own text colors; every other theme replaces them when a
        // custom text color is set.
        if (!ConfigManager.AppSettings.Theme.Equals("nitrich2"))
        {
            var textColor = ConfigManager.AppSettings.CustomColorTextAndIcons;
            if (textColor != null)
            {
                textColor = CommonRepository.HexConverterToString(textColor);
                // Both neutral shades get the same color, so primary and muted text look alike
                // under a custom text color.
                Neutral400Color = Color.FromArgb(textColor);
                Neutral800Color = Color.FromArgb(textColor);
            }
        }

        var widthDevice = DeviceDisplay.MainDisplayInfo.Width *
                          DeviceDisplay.MainDisplayInfo.Density;
        var heightDevice = DeviceDisplay.MainDisplayInfo.Height *
                           DeviceDisplay.MainDisplayInfo.Density;

        WidgetDataInformationRepository widgetDataInformationRepository = new();

    }


    public async Task LoadData()
    {

    }

    /// <summary>
    /// Walks from this view up the Parent chain and returns the first match in any VisualElement's
    /// Resources. A key on a nearer ancestor therefore hides the same key defined further up or in
    /// the application. If nothing matches, it falls back to Application.Current.Resources and then
    /// returns null. Callers cast with "as", so a missing key or a value of the wrong type gives
    /// null. A color then stays unset, and a converter is simply left off the binding.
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
    /// Builds one list row. The grid has three rows: a 1-unit top divider, an Auto content row and
    /// a 1-unit bottom divider. It has three columns: 2*, a fixed 3 and 9*. For example, at a width
    /// of 280 the fixed column takes 3 and the other 277 split 2:9, about 50.4 for the times and
    /// 226.6 for the details.
    /// </summary>
    private View CreateWorkshopItemView()
    {
        // The converter is looked up once and reused for every optional field in this row.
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
        // The row's BindingContext is the workshop item, so the command is taken from the list
        // view's own BindingContext. The parameter "." passes the tapped item itself.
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

        // The background image and its cover span all columns of the content row. They are added
        // before the text so the later children are drawn over them.
        var backgroundImage = new CachedImage
        {
            DownsampleToViewSize = true,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Fill,
            Aspect = Aspect.AspectFit
        };
        Grid.SetColumnSpan(backgroundImage, 3);
        Grid.SetRow(backgroundImage, 1);
        // This binding path is resolved against the row's item, not against this view's
        // BackgroundImageSource property.
        backgroundImage.SetBinding(CachedImage.SourceProperty, new Binding("BackgroundImageSource"));
        backgroundImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("BackgroundImageSource", converter: availabilityToBool));
        grid.Children.Add(backgroundImage);

        // At opacity 0.8 the cover tints the image beneath it so the text stays readable.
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

        // This fills the fixed 3-unit middle column as a thin vertical bar. Its 16-unit top and
        // bottom margins match the time stack.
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

        // The grid has no column definitions, so the name and the icon share one cell. The icon is
        // placed at the right edge and can overlap a long name.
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
        // The topic line is hidden when the converter rejects the Topic value, so empty topics
        // take no vertical space.
        topicLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Topic", converter: availabilityToBool));
        detailsStack.Children.Add(topicLabel);

        // The two equal star columns keep teacher and place at fixed halves. A hidden teacher
        // leaves its half empty, and place does not move left.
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

        var badgeStack = new StackLayout { Orientation = StackOrientation.Horizontal };
        // Badges are added in order: homework, files, presence. Each one shows only when its
        // boolean item property is true.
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
    /// Wraps a label in a borderless rounded pill with a right and top margin so badges sit apart
    /// in a row. IsVisible is bound straight to the given path with no converter, so that path must
    /// hold a value that binds to a bool.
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

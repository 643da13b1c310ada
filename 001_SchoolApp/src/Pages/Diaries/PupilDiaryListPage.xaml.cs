/*
 * Builds the diary page in code: a tab view with a week tab, moved by bound previous/next
 * commands, and a period tab of discipline rows.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using SchoolApp.Base.Behaviours;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Page;
using SchoolApp.Models;
using SchoolApp.Resx;
using Syncfusion.Maui.TabView;

namespace SchoolApp.Pages.Diaries;
public partial class PupilDiaryListPage : BasePage
{
    private Grid GridHeader;

    public PupilDiaryListPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Looks keys up in application-wide resources, not in the page's own Resources dictionary.
    /// </summary>
    private static object StaticResource(string key) => Application.Current.Resources[key];

    private void InitializeComponent()
    {
        Resources = new ResourceDictionary
        {
            { "MarksHeightConverter", new MarksHeightConverter() }
        };

        SetValue(PageHeaderImageSourceProperty, StaticResource("TopBarImage"));
        this.SetBinding(FilterModelProperty, "FilterModel");
        this.SetBinding(IsBusyProperty, "IsBusy");
        this.SetBinding(TopMenuCommandsProperty, "TopMenuCommands");
        SetValue(PageHeaderProperty, ResourceStrings.PupilDiary);

        var tabView = new SfTabView
        {
            BackgroundColor = (Color)StaticResource("Neutral25Color"),
            IndicatorWidthMode = IndicatorWidthMode.Stretch
        };
        tabView.SetBinding(IsVisibleProperty, new Binding("RequirePayment", converter: (IValueConverter)StaticResource("BoolInverse")));
        tabView.SetValue(SfTabView.IndicatorBackgroundProperty, StaticResource("Primary400Color"));

        // Week tab
        var weekTab = new SfTabItem
        {
            Header = ResourceStrings.Week,
            FontFamily = "MediumFontFamily"
        };

        var weekGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };

        GridHeader = new Grid
        {
            StyleId = "GridHeader",
            ColumnSpacing = 0,
            RowSpacing = 0,
            BackgroundColor = (Color)StaticResource("Neutral25Color")
        };
        Grid.SetRow(GridHeader, 0);

        var headerContent = new Grid
        {
            ColumnSpacing = 0,
            RowSpacing = 0
        };

        var previousButton = new ViewGestures
        {
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center
        };
        previousButton.SetBinding(IsVisibleProperty, new Binding("MinLimit", converter: (IValueConverter)StaticResource("BoolInverse")));
        var previousBehavior = new VGEventToCommandBehavior();
        previousBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Tap");
        previousBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PreviousDayCommand");
        previousButton.Behaviors.Add(previousBehavior);
        var previousImage = new CustomImage
        {
            Source = ImageSource.FromFile("back.png"),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        previousImage.SetValue(CustomImage.ForegroundProperty, StaticResource("Neutral400Color"));
        previousButton.Content = previousImage;
        headerContent.Children.Add(previousButton);

        var weekRange = new StackLayout
        {
            Spacing = 0,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        var weekStartLabel = new Label
        {
            FontSize = 14,
            TextColor = (Color)StaticResource("Neutral900Color"),
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 0, 20, 0)
        };
        weekStartLabel.SetBinding(Label.TextProperty, new Binding("LastFilteredWeekStart", stringFormat: "{0:d MMMM}"));
        weekRange.Children.Add(weekStartLabel);
        var weekEndLabel = new Label
        {
            FontSize = 14,
            TextColor = (Color)StaticResource("Neutral900Color"),
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(20, 0, 20, 0)
        };
        weekEndLabel.SetBinding(Label.TextProperty, new Binding("LastFilteredWeekEnd", stringFormat: "{0:d MMMM}"));
        weekRange.Children.Add(weekEndLabel);
        headerContent.Children.Add(weekRange);

        var nextButton = new ViewGestures
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center
        };
        nextButton.SetBinding(IsVisibleProperty, new Binding("MaxLimit", converter: (IValueConverter)StaticResource("BoolInverse")));
        var nextBehavior = new VGEventToCommandBehavior();
        nextBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Tap");
        nextBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "NextDayCommand");
        nextButton.Behaviors.Add(nextBehavior);
        var nextImage = new CustomImage
        {
            Source = ImageSource.FromFile("forward.png"),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        nextImage.SetValue(CustomImage.ForegroundProperty, StaticResource("Neutral400Color"));
        nextButton.Content = nextImage;
        headerContent.Children.Add(nextButton);

        GridHeader.Children.Add(headerContent);
        weekGrid.Children.Add(GridHeader);

        var weekScroll = new ScrollView
        {
            BackgroundColor = (Color)StaticResource("PageBackgroundColor")
        };
        Grid.SetRow(weekScroll, 1);
        var weekItems = new RepeaterView
        {
            Orientation = StackOrientation.Vertical,
            BackgroundColor = (Color)StaticResource("PageBackgroundColor"),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0
        };
        weekItems.SetBinding(RepeaterView.ItemsSourceProperty, "Items");
        weekItems.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(CreateWeekItemView));
        weekScroll.Content = weekItems;
        weekGrid.Children.Add(weekScroll);

        weekTab.Content = weekGrid;
        tabView.Items.Add(weekTab);

        // Period tab
        var periodTab = new SfTabItem
        {
            Header = ResourceStrings.Period,
            FontFamily = "MediumFontFamily"
        };

        var periodGrid = new Grid
        {
            Padding = new Thickness(0),
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };

        var periodHeader = new Grid
        {
            Padding = new Thickness(0),
            Margin = new Thickness(8, 0)
        };
        Grid.SetRow(periodHeader, 0);

        var periodColumns = new Grid
        {
            RowSpacing = 0,
            ColumnSpacing = 10,
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(3, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star))
            }
        };

        var disciplineLabel = new Label
        {
            Text = ResourceStrings.Discipline,
            FontSize = 12,
            FontFamily = "MediumFontFamily",
            TextColor = (Color)StaticResource("Neutral900Color"),
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(8)
        };
        Grid.SetColumn(disciplineLabel, 0);
        periodColumns.Children.Add(disciplineLabel);

        var averageLabel = new Label
        {
            FontSize = 12,
            TextColor = (Color)StaticResource("Neutral900Color"),
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(8)
        };
        averageLabel.SetBinding(Label.TextProperty, "AverageHeaderName");
        Grid.SetColumn(averageLabel, 1);
        periodColumns.Children.Add(averageLabel);

        var presenceLabel = new Label
        {
            Text = ResourceStrings.Presence,
            FontSize = 12,
            TextColor = (Color)StaticResource("Neutral900Color"),
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(8)
        };
        Grid.SetColumn(presenceLabel, 2);
        periodColumns.Children.Add(presenceLabel);

        periodHeader.Children.Add(periodColumns);
        periodGrid.Children.Add(periodHeader);

        var periodScroll = new ScrollView
        {
            BackgroundColor = (Color)StaticResource("PageBackgroundColor")
        };
        Grid.SetRow(periodScroll, 1);
        var periodItems = new RepeaterView
        {
            Orientation = StackOrientation.Vertical,
            BackgroundColor = (Color)StaticResource("PageBackgroundColor"),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0
        };
        periodItems.SetBinding(RepeaterView.ItemsSourceProperty, "ItemsPeriod");
        periodItems.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(CreateDisciplineCell));
        periodScroll.Content = periodItems;
        periodGrid.Children.Add(periodScroll);

        periodTab.Content = periodGrid;
        tabView.Items.Add(periodTab);

        InnerContent = tabView;
    }
}

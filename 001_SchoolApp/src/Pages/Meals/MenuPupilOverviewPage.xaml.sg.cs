/*
 * Builds the meal menu page in code: a week header with previous/next arrows and date labels,
 * above a bound single-selection list.
 */
#nullable disable
using Microsoft.Maui.Controls;
using SchoolApp.Base.Behaviours;
using SchoolApp.Base.Controls;
using SchoolApp.Resx;
using Syncfusion.Maui.ListView;

namespace SchoolApp.Pages.Meals {

    /// <summary>
    /// MenuPupilOverviewPage
    /// </summary>
    public partial class MenuPupilOverviewPage : global::SchoolApp.Base.Page.BasePage {

        /// <summary>
        /// Resources come from the page first, then the application; the template loader receives
        /// the template, list and page.
        /// </summary>
        private void InitializeComponent() {
            object StaticResource(string key) =>
                Resources != null && Resources.TryGetValue(key, out var pageValue) ? pageValue : Application.Current.Resources[key];

            SetValue(PageHeaderImageSourceProperty, StaticResource("TopBarImage"));
            SetBinding(FilterModelProperty, new Binding("FilterModel"));
            SetBinding(IsBusyProperty, new Binding("IsBusy"));
            SetValue(PageHeaderProperty, ResourceStrings.MenuOverview);
            SetBinding(TopMenuCommandsProperty, new Binding("TopMenuCommands"));

            GridHeader = new Grid {
                ColumnSpacing = 0,
                RowSpacing = 0,
            };
            GridHeader.SetValue(VisualElement.BackgroundColorProperty, StaticResource("Neutral25Color"));

            var GridContent = new Grid {
                ColumnSpacing = 0,
                RowSpacing = 0,
            };

            var ButtonPrevious = new ViewGestures {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                WidthRequest = 30,
            };
            ButtonPrevious.SetBinding(VisualElement.IsVisibleProperty, new Binding("MinLimit", converter: (IValueConverter)StaticResource("BoolInverse")));
            var BackPreviousDayBehavior = new VGEventToCommandBehavior();
            BackPreviousDayBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Tap");
            BackPreviousDayBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("PreviousDayCommand"));
            ButtonPrevious.Behaviors.Add(BackPreviousDayBehavior);

            var ImagePrevious = new CustomImage {
                Source = ImageSource.FromFile("back.png"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            ImagePrevious.SetValue(CustomImage.ForegroundProperty, StaticResource("Neutral400Color"));
            ButtonPrevious.SetValue(ContentView.ContentProperty, ImagePrevious);
            GridContent.Children.Add(ButtonPrevious);

            var WeekLabelStack = new StackLayout {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            var startLabel = new Label {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0),
            };
            startLabel.SetBinding(Label.TextProperty, new Binding("LastFilteredWeekStart", stringFormat: "{0:d MMMM}"));
            startLabel.SetValue(Label.TextColorProperty, StaticResource("Neutral900Color"));
            WeekLabelStack.Children.Add(startLabel);

            var endLabel = new Label {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 0),
            };
            endLabel.SetBinding(Label.TextProperty, new Binding("LastFilteredWeekEnd", stringFormat: "{0:d MMMM}"));
            endLabel.SetValue(Label.TextColorProperty, StaticResource("Neutral900Color"));
            WeekLabelStack.Children.Add(endLabel);
            GridContent.Children.Add(WeekLabelStack);

            var ButtonNext = new ViewGestures {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                WidthRequest = 30,
            };
            ButtonNext.SetBinding(VisualElement.IsVisibleProperty, new Binding("MaxLimit", converter: (IValueConverter)StaticResource("BoolInverse")));
            var ForwardNextDayBehavior = new VGEventToCommandBehavior();
            ForwardNextDayBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Tap");
            ForwardNextDayBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("NextDayCommand"));
            ButtonNext.Behaviors.Add(ForwardNextDayBehavior);

            var ImageNext = new CustomImage {
                Source = ImageSource.FromFile("forward.png"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            ImageNext.SetValue(CustomImage.ForegroundProperty, StaticResource("Neutral400Color"));
            ButtonNext.SetValue(ContentView.ContentProperty, ImageNext);
            GridContent.Children.Add(ButtonNext);

            GridHeader.Children.Add(GridContent);
            HeaderInnerContent = GridHeader;

            listView = new SfListView();
            listView.SetValue(VisualElement.BackgroundColorProperty, StaticResource("PageBackgroundColor"));
            listView.SetBinding(SfListView.ItemsSourceProperty, new Binding("Items"));
            listView.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.DynamicHeight);
            listView.SetValue(View.MarginProperty, new Thickness(0));
            listView.SetValue(SfListView.SelectionModeProperty, global::Syncfusion.Maui.ListView.SelectionMode.Single);
            listView.SetBinding(SfListView.SelectedItemProperty, new Binding("SelectedItem"));
            listView.SetValue(SfListView.SelectionBackgroundProperty, Brush.Transparent);

            var itemTemplateLoader = new ItemTemplateLoader {
                root = this,
            };
            var ListViewTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { ListViewTemplate, listView, this };
            listView.SetValue(SfListView.ItemTemplateProperty, ListViewTemplate);

            InnerContent = listView;
        }
    }
}

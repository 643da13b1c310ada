/*
 * Builds the pupil meal-menu editing page in code and binds each control to its binding context.
 * Arrow buttons or a date picker change the day, and each arrow hides when its limit is reached. A
 * grouped, multi-select list and a save panel follow.
 */
using CommunityToolkit.Maui;
using SchoolApp.Base.Behaviours;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Controls.Buttons;
using SchoolApp.Base.Page;
using SchoolApp.Base.Services;
using SchoolApp.Resx;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace SchoolApp.Pages.Meals
{
    public partial class MenuPupilEditPage : BasePage
    {
        private Grid GridHeader;
        private Label labelBlockMessage;
        private Syncfusion.Maui.ListView.SfListView list;
        private Grid saveGrid;
        private TextButton SaveButton;

        public MenuPupilEditPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Application resource lookups throw when the key is missing, so every key used below must
        /// be defined in the app resources.
        /// </summary>
        private static object StaticResource(string key) => Application.Current!.Resources[key];

        private void InitializeComponent()
        {
            //Top bar buttons commands 
            SetBinding(TopMenuCommandsProperty, new Binding("TopMenuCommands"));
            SetValue(PageHeaderImageSourceProperty, StaticResource("TopBarImage"));

            //Filter panel
            SetBinding(FilterModelProperty, new Binding("FilterModel"));

            //Page loader
            SetBinding(IsBusyProperty, new Binding("IsBusy"));

            SetValue(PageHeaderProperty, ResourceStrings.Menu);

            // Header with day navigation
            var headerLayout = new StackLayout { Spacing = 0 };

            GridHeader = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = (Color)StaticResource("Neutral25Color")
            };

            var dayNavigationGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(20, 0, 120, 0)
            };

            var previousDayButton = new ViewGestures
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                WidthRequest = 30
            };
            previousDayButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("MinLimit", converter: (IValueConverter)StaticResource("BoolInverse")));
            var previousDayBehavior = new VGEventToCommandBehavior();
            previousDayBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Tap");
            previousDayBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("PreviousDayCommand"));
            previousDayButton.Behaviors.Add(previousDayBehavior);
            var previousDayImage = new CustomImage
            {
                Source = ImageSource.FromFile("back.png"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            previousDayImage.SetValue(CustomImage.ForegroundProperty, StaticResource("Neutral400Color"));
            previousDayButton.Content = previousDayImage;
            dayNavigationGrid.Children.Add(previousDayButton);

            var dayLayout = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var dayNameLabel = new Label
            {
                FontSize = 20,
                TextColor = (Color)StaticResource("Neutral900Color"),
                HorizontalOptions = LayoutOptions.Center
            };
            dayNameLabel.SetBinding(Label.TextProperty, new Binding("SelectedDate", stringFormat: "{0:dddd}"));
            dayLayout.Children.Add(dayNameLabel);

            var datePicker = new CustomDatePicker
            {
                Format = "d MMMM",
                FontSize = 14,
                TextColor = (Color)StaticResource("Neutral900Color"),
                HorizontalOptions = LayoutOptions.Center,
                Background = Brush.Transparent
            };
            datePicker.SetBinding(DatePicker.DateProperty, new Binding("SelectedDate"));
            dayLayout.Children.Add(datePicker);
            dayNavigationGrid.Children.Add(dayLayout);

            var nextDayButton = new ViewGestures
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                WidthRequest = 30
            };
            nextDayButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("MaxLimit", converter: (IValueConverter)StaticResource("BoolInverse")));
            var nextDayBehavior = new VGEventToCommandBehavior();
            nextDayBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Tap");
            nextDayBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("NextDayCommand"));
            nextDayButton.Behaviors.Add(nextDayBehavior);
            var nextDayImage = new CustomImage
            {
                Source = ImageSource.FromFile("forward.png"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            nextDayImage.SetValue(CustomImage.ForegroundProperty, StaticResource("Neutral400Color"));
            nextDayButton.Content = nextDayImage;
            dayNavigationGrid.Children.Add(nextDayButton);

            GridHeader.Children.Add(dayNavigationGrid);
            headerLayout.Children.Add(GridHeader);
            headerLayout.Children.Add(new BoxView { Style = (Style)StaticResource("SeparatorLine") });
            HeaderInnerContent = headerLayout;

            // Page content
            var contentGrid = new Grid
            {
                BackgroundColor = (Color)StaticResource("PageBackgroundColor")
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            labelBlockMessage = new Label
            {
                TextColor = (Color)StaticResource("Danger400Color"),
                FontSize = 15,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(labelBlockMessage, 0);
            labelBlockMessage.SetBinding(VisualElement.OpacityProperty, new Binding("ShowBlockMessage", converter: (IValueConverter)StaticResource("VisibilityOpacity")));
            labelBlockMessage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowBlockMessage", converter: (IValueConverter)StaticResource("VisibilityIsVisible")));
            labelBlockMessage.SetBinding(Label.TextProperty, new Binding("BlockMessage"));
            contentGrid.Children.Add(labelBlockMessage);

            //List
            list = new Syncfusion.Maui.ListView.SfListView
            {
                BackgroundColor = Colors.White,
                AutoFitMode = Syncfusion.Maui.ListView.AutoFitMode.DynamicHeight,
                Margin = new Thickness(0),
                IsStickyGroupHeader = true,
                AllowGroupExpandCollapse = true,
                SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Multiple,
                SelectionBackground = Brush.Transparent
            };
            Grid.SetRow(list, 1);
            list.SetBinding(Syncfusion.Maui.ListView.SfListView.ItemsSourceProperty, new Binding("DayItems"));
            var dataSource = new Syncfusion.Maui.DataSource.DataSource();
            dataSource.GroupDescriptors.Add(new Syncfusion.Maui.DataSource.GroupDescriptor { PropertyName = "Header" });
            list.DataSource = dataSource;
            list.GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);
            list.ItemTemplate = new DataTemplate(CreateMenuItemView);
            contentGrid.Children.Add(list);

            // Save panel
            saveGrid = new Grid();
            Grid.SetRow(saveGrid, 2);
            saveGrid.RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto));

            var copyOrderLayout = new HorizontalStackLayout
            {
                Margin = new Thickness(15, 0)
            };
            Grid.SetRow(copyOrderLayout, 0);
            copyOrderLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("AllowCopyOrdersToEndMonth"));

            var copyOrderCheckBox = new Syncfusion.Maui.Buttons.SfCheckBox();
            Grid.SetRow(copyOrderCheckBox, 0);
            copyOrderCheckBox.SetBinding(Syncfusion.Maui.Buttons.SfCheckBox.IsCheckedProperty, new Binding("CopyOrdersToEndMonth"));
            copyOrderCheckBox.SetValue(Syncfusion.Maui.Buttons.ToggleButton.UncheckedColorProperty, StaticResource("Neutral500Color"));
            copyOrderCheckBox.SetValue(Syncfusion.Maui.Buttons.ToggleButton.CheckedColorProperty, StaticResource("Primary400Color"));
            copyOrderCheckBox.SetBinding(Syncfusion.Maui.Buttons.SfCheckBox.IsEnabledProperty, new Binding("IsSaveButtonEnabled"));
            copyOrderLayout.Children.Add(copyOrderCheckBox);

            var copyOrderLabel = new Label
            {
                Text = ResourceStrings.CopyOrderToTheEndOfMonth,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 13,
                FontFamily = "RegularFontFamily"
            };
            var copyOrderLabelTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsSaveButtonEnabled"),
                Value = "False"
            };
            copyOrderLabelTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = StaticResource("Neutral400Color") });
            copyOrderLabel.Triggers.Add(copyOrderLabelTrigger);
            copyOrderLayout.Children.Add(copyOrderLabel);
            saveGrid.Children.Add(copyOrderLayout);

            SaveButton = new TextButton
            {
                Style = (Style)StaticResource("TextButtonStyle"),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(SaveButton, 1);
            SaveButton.SetBinding(BaseButton.CommandProperty, new Binding("SaveCommand"));
            SaveButton.SetValue(BaseButton.BorderWidthProperty, 0);
            SaveButton.SetValue(BaseButton.TextProperty, ResourceStrings.Save);
            SaveButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsSaveButtonEnabled"));
            saveGrid.Children.Add(SaveButton);

            contentGrid.Children.Add(saveGrid);
            InnerContent = contentGrid;
        }
    }
}

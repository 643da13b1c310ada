/*
 * Defines the day card of the weekly menu list in code. LoadDataTemplate builds one card per day:
 * a date label in the first row and, in the second, a bindable stack of menu groups, each holding
 * a nested bindable stack of chosen items. Every binding path is relative, so the day, group and
 * item objects become the binding contexts of their parts as the list and the two BindableLayouts
 * fill them. Resources are looked up on the page first, then on the application.
 */
using SchoolApp.Base.Page;
using Syncfusion.Maui.ListView;

namespace SchoolApp.Pages.Meals;

/// <summary>
/// Weekly menu overview. The layout is built by InitializeComponent in MenuPupilOverviewPage.xaml.sg.cs;
/// this part holds the constructor, the two named elements it assigns and the day card template.
/// </summary>
public partial class MenuPupilOverviewPage : BasePage
{
    private Grid GridHeader;
    private SfListView listView;

    public MenuPupilOverviewPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Day card: the date on a light strip, then each menu group with its chosen items and their counts.
    /// </summary>
    private class ItemTemplateLoader
    {
        public MenuPupilOverviewPage root;
        public object[] parentValues;

        public object LoadDataTemplate()
        {
            // Page resources win over application ones; the fallback uses the application
            // dictionary's indexer, so a key found in neither place fails there instead of
            // yielding null.
            object StaticResource(string key) =>
                root.Resources != null && root.Resources.TryGetValue(key, out var pageValue) ? pageValue : Application.Current.Resources[key];

            var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0, Margin = new Thickness(8) };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // With no row set, the date label sits in row 0, and the group stack is placed in row
            // 1 below it.
            var dateLabel = new Label { FontSize = 15, Margin = new Thickness(4), BackgroundColor = Color.FromArgb("#F6F6F6") };
            dateLabel.SetBinding(Label.TextProperty, new Binding("DateString"));
            dateLabel.SetValue(Label.TextColorProperty, StaticResource("Primary400Color"));
            grid.Children.Add(dateLabel);

            var groups = new StackLayout { Spacing = 0 };
            BindableLayout.SetItemTemplate(groups, new DataTemplate(() =>
            {
                var groupGrid = new Grid();
                // The 2* and 5* columns split the width 2:5; e.g. a 245-wide row gives the group
                // name 70 and the item list 175.
                groupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                groupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

                var groupName = new Label { FontSize = 13, Opacity = 0.6, Margin = new Thickness(4) };
                groupName.SetBinding(Label.TextProperty, new Binding("GroupName"));
                groupName.SetValue(Label.TextColorProperty, StaticResource("Primary400Color"));
                groupGrid.Children.Add(groupName);

                var values = new StackLayout { Spacing = 0 };
                BindableLayout.SetItemTemplate(values, new DataTemplate(() =>
                {
                    var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4, Margin = new Thickness(4) };
                    var count = new Label { FontSize = 13, TextColor = Color.FromArgb("#1D1D26") };
                    count.SetBinding(Label.TextProperty, new Binding("Count"));
                    // The count's visibility comes from the AvailabilityToBool resource applied to
                    // Count, and the text shows Count itself.
                    count.SetBinding(VisualElement.IsVisibleProperty, new Binding("Count", converter: (IValueConverter)StaticResource("AvailabilityToBool")));
                    var name = new Label { FontSize = 13, TextColor = Color.FromArgb("#1D1D26") };
                    name.SetBinding(Label.TextProperty, new Binding("Name"));
                    row.Children.Add(count);
                    row.Children.Add(name);
                    return row;
                }));
                // Each group's SelectedItems fill the inner stack, one row per item with its count
                // and name.
                values.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("SelectedItems"));
                Grid.SetColumn(values, 1);
                groupGrid.Children.Add(values);
                return groupGrid;
            }));
            // The day item's MenuGroupList fills the outer stack, one groupGrid per group.
            groups.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("MenuGroupList"));
            Grid.SetRow(groups, 1);
            grid.Children.Add(groups);

            return grid;
        }
    }
}

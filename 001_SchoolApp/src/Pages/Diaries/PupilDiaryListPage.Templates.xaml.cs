/*
 * Builds in code the item views of the pupil diary list: a three-column discipline cell, a week
 * card whose marks wrap across rows, and one coloured chip per mark. Every text, command, progress
 * and colour is bound by property name, so each view shows and acts on the item set as its binding
 * context. Colours and styles are fetched through GetResource, which tries the page's resources
 * before the application's. Each chip is made by CreateWeekMarkView, which the week card's item
 * template calls once per mark.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Diaries;

public partial class PupilDiaryListPage : BasePage
{
    /// <summary>
    /// Lays out discipline, average mark and presence at star widths 3:2:2 with 10 units between
    /// columns. For example, a 700-wide grid keeps 680 after the two gaps, giving columns of about
    /// 291, 194 and 194.
    /// </summary>
    private ViewCell CreateDisciplineCell()
    {
        var disciplineLabel = new Label
        {
            FontSize = 12d,
            FontFamily = "MediumFontFamily",
            TextColor = GetResource("Neutral900Color") as Color,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(8d)
        };
        disciplineLabel.SetBinding(Label.TextProperty, "DisciplineName");

        var disciplineStack = new StackLayout
        {
            VerticalOptions = LayoutOptions.Center
        };
        disciplineStack.Children.Add(disciplineLabel);

        var disciplineGrid = new Grid();
        // The column is an attached value that takes effect only once contentGrid adds this grid.
        Grid.SetColumn(disciplineGrid, 0);
        disciplineGrid.Children.Add(disciplineStack);

        var averageMarkLabel = new Label
        {
            FontSize = 12d,
            TextColor = GetResource("Neutral900Color") as Color,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(8d)
        };
        averageMarkLabel.SetBinding(Label.TextProperty, "AverageMark");

        var marksTap = new TapGestureRecognizer();
        // The command is resolved against the cell's own item, so each row runs its own
        // ShowMarksCommand. The grid below fills its column, so the whole column area takes the
        // tap, not just the label.
        marksTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowMarksCommand");

        var marksGrid = new Grid
        {
            Padding = new Thickness(0d),
            VerticalOptions = LayoutOptions.Fill,
            HorizontalOptions = LayoutOptions.Fill
        };
        Grid.SetColumn(marksGrid, 1);
        marksGrid.GestureRecognizers.Add(marksTap);
        marksGrid.Children.Add(averageMarkLabel);

        var presenceTap = new TapGestureRecognizer();
        presenceTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowPresenceCommand");

        // ProgressBar works on a 0 to 1 range, so PresenceProgress is read as a fraction, not a
        // percentage.
        var presenceProgress = new ProgressBar
        {
            ProgressColor = GetResource("Neutral400Color") as Color,
            Margin = new Thickness(8d, 8d, 8d, 0d)
        };
        Grid.SetRow(presenceProgress, 0);
        presenceProgress.SetBinding(ProgressBar.ProgressProperty, "PresenceProgress");

        var presenceLabel = new Label
        {
            FontSize = 9d,
            TextColor = GetResource("Neutral900Color") as Color,
            Margin = new Thickness(8d, -5d, 8d, 8d),
            HorizontalOptions = LayoutOptions.Center
        };
        Grid.SetRow(presenceLabel, 1);
        presenceLabel.SetBinding(Label.TextProperty, "Presence");

        var presenceGrid = new Grid
        {
            Padding = new Thickness(0d),
            VerticalOptions = LayoutOptions.Fill,
            HorizontalOptions = LayoutOptions.Fill,
            RowSpacing = 0d
        };
        Grid.SetColumn(presenceGrid, 2);
        presenceGrid.GestureRecognizers.Add(presenceTap);
        // The two auto rows stack the bar in row 0 above the label in row 1, each as tall as its
        // content.
        presenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        presenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        presenceGrid.Children.Add(presenceProgress);
        presenceGrid.Children.Add(presenceLabel);

        var contentGrid = new Grid
        {
            RowSpacing = 0d,
            ColumnSpacing = 10d
        };
        contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3d, GridUnitType.Star) });
        contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) });
        contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) });
        contentGrid.Children.Add(disciplineGrid);
        contentGrid.Children.Add(marksGrid);
        contentGrid.Children.Add(presenceGrid);

        // Properties set here are local values, so they take precedence over any setters for the
        // same properties in MainBorderStyle.
        var border = new Border
        {
            Padding = new Thickness(0d),
            Margin = new Thickness(8d, 4d),
            BackgroundColor = Colors.White,
            Style = GetResource("MainBorderStyle") as Style,
            Content = contentGrid
        };

        // Wrapped in a ViewCell because cell-based lists take cells rather than plain views.
        return new ViewCell
        {
            View = border
        };
    }

    /// <summary>
    /// Builds one row of the week tab: the discipline name over the marks of the week, wrapped in
    /// rows whose height MarksHeightConverter works out from the number of marks.
    /// </summary>
    private View CreateWeekItemView()
    {
        var disciplineLabel = new Label
        {
            FontSize = 14d,
            FontFamily = "MediumFontFamily",
            TextColor = GetResource("Neutral900Color") as Color,
            Margin = new Thickness(8d, 8d, 8d, 0d)
        };
        disciplineLabel.SetBinding(Label.TextProperty, "DisciplineName");

        var marksLayout = new FlexLayout
        {
            Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap,
            Direction = Microsoft.Maui.Layouts.FlexDirection.Row,
            Margin = new Thickness(8d, 0d)
        };
        // Height is bound to the Marks collection itself, so the converter sees the whole list and
        // returns the height. The FlexLayout wraps its children but does not size its own height
        // here.
        marksLayout.SetBinding(VisualElement.HeightRequestProperty, new Binding("Marks", converter: GetResource("MarksHeightConverter") as IValueConverter));
        // BindableLayout creates one child per item in Marks, using the template below, and binds
        // that child to the mark.
        marksLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Marks");
        BindableLayout.SetItemTemplate(marksLayout, new DataTemplate(CreateWeekMarkView));

        var stack = new StackLayout { Spacing = 0d };
        stack.Children.Add(disciplineLabel);
        stack.Children.Add(marksLayout);

        return new Border
        {
            Padding = new Thickness(0d),
            Margin = new Thickness(8d, 4d),
            BackgroundColor = Colors.White,
            Style = GetResource("MainBorderStyle") as Style,
            Content = stack
        };
    }

    /// <summary>
    /// One mark of the week: the mark on its mark colour, sized as MarksHeightConverter counts it
    /// (a fortieth of the screen width, four wide and three high).
    /// </summary>
    private View CreateWeekMarkView()
    {
        // Worked out each time a chip is created. A ScreenWidth of 400 gives 10, so the chip is 40
        // wide and 30 high, plus 8 of margin on the right, top and bottom.
        var markWidth = App.ScreenWidth / 40;
        var markLabel = new Label
        {
            FontSize = 14d,
            FontFamily = "BoldFontFamily",
            TextColor = Colors.White,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        markLabel.SetBinding(Label.TextProperty, "Mark");

        var markBorder = new Border
        {
            WidthRequest = markWidth * 4,
            HeightRequest = markWidth * 3,
            Margin = new Thickness(0d, 8d, 8d, 8d),
            Padding = new Thickness(0d),
            StrokeThickness = 0,
            Content = markLabel
        };
        // The background comes from the mark item, so the white text is drawn on whatever colour
        // MarkColor supplies.
        markBorder.SetBinding(VisualElement.BackgroundColorProperty, "MarkColor");
        return markBorder;
    }

    /// <summary>
    /// Returns null when neither dictionary has the key. Callers cast with "as", so a value of
    /// another type also ends up as null.
    /// </summary>
    private object GetResource(string key)
    {
        // The page's dictionary is searched first, so a key defined on the page shadows the same
        // key at application level.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}

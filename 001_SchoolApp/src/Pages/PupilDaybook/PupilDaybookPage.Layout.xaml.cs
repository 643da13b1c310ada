/*
 * Builds the daybook page's view tree in code: a header with previous and next day buttons around
 * a weekday label and a date picker, and below it a list of lesson cards. InitializeComponent
 * creates the named elements and registers them in the page's name scope. It binds the page,
 * header and list to the binding context (FilterModel, IsBusy, SelectedDate, Items and the day
 * commands), then hands the header to HeaderInnerContent and the list to InnerContent.
 * LoadLessonTemplate builds each list row from CreateLessonLine labels and a strip of marks.
 * FindResource looks a key up in the page resources first and then in the application resources.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Behaviours;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Converters;
using SchoolApp.Base.Page;
using SchoolApp.Resx;

namespace SchoolApp.Pages.PupilDaybook;

public partial class PupilDaybookPage: BasePage
{
    PupilDaybookPage Page = null!;
    Grid GridHeader = null!;
    Grid GridDay = null!;
    /// <summary>
    /// Gets its items from the bound Items collection and builds each row through
    /// LoadLessonTemplate.
    /// </summary>
    Syncfusion.Maui.ListView.SfListView listView = null!;

    void InitializeComponent()
    {
        INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);

        Page = this;
        GridHeader = new Grid();
        GridDay = new Grid();
        listView = new Syncfusion.Maui.ListView.SfListView();
        RegisterName(nameScope, "Page", this);
        RegisterName(nameScope, "GridHeader", GridHeader);
        RegisterName(nameScope, "GridDay", GridDay);
        RegisterName(nameScope, "listView", listView);

        Resources = new ResourceDictionary
        {
            { "LessonIsPresentToIcon", new LessonIsPresentToIconConverter() },
            { "LessonIsPresentToColor", new LessonIsPresentToColorConverter() }
        };

        SetValue(PageHeaderImageSourceProperty, FindResource("TopBarImage"));
        this.SetBinding(FilterModelProperty, "FilterModel");
        this.SetBinding(IsBusyProperty, "IsBusy");
        SetValue(PageHeaderProperty, ResourceStrings.Daybook);

        GridHeader.ColumnSpacing = 0;
        GridHeader.RowSpacing = 0;
        GridHeader.SetValue(VisualElement.BackgroundColorProperty, FindResource("Neutral25Color"));

        GridDay.ColumnSpacing = 0;
        GridDay.RowSpacing = 0;
        GridDay.Children.Add(CreateDayButton("back.png", LayoutOptions.Start, "PreviousDayCommand"));

        var dayStack = new StackLayout
        {
            Spacing = 0,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        var dayLabel = new Label { FontSize = 20, HorizontalOptions = LayoutOptions.Center };
        dayLabel.SetBinding(Label.TextProperty, new Binding("SelectedDate", stringFormat: "{0:dddd}"));
        dayLabel.SetValue(Label.TextColorProperty, FindResource("Neutral900Color"));
        dayStack.Children.Add(dayLabel);

        var datePicker = new CustomDatePicker
        {
            Format = "d MMMM",
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            Background = Brush.Transparent,
            Margin = new Thickness(0, -10, 0, 0)
        };
        datePicker.SetBinding(DatePicker.DateProperty, "SelectedDate");
        datePicker.SetValue(DatePicker.TextColorProperty, FindResource("Neutral900Color"));
        dayStack.Children.Add(datePicker);

        GridDay.Children.Add(dayStack);
        GridDay.Children.Add(CreateDayButton("forward.png", LayoutOptions.End, "NextDayCommand"));
        GridHeader.Children.Add(GridDay);
        HeaderInnerContent = GridHeader;

        listView.SetValue(VisualElement.BackgroundColorProperty, FindResource("PageBackgroundColor"));
        listView.SetBinding(Syncfusion.Maui.ListView.SfListView.ItemsSourceProperty, "Items");
        listView.AutoFitMode = Syncfusion.Maui.ListView.AutoFitMode.Height;
        listView.Margin = new Thickness(0);
        listView.ItemTapped += ListView_ItemTapped;
        listView.SelectionMode = Syncfusion.Maui.ListView.SelectionMode.None;
        listView.SelectionBackground = Brush.Transparent;
        listView.CachingStrategy = Syncfusion.Maui.ListView.CachingStrategy.RecycleTemplate;
        listView.ItemTemplate = new DataTemplate(LoadLessonTemplate);
        InnerContent = listView;
    }

    /// <summary>
    /// Builds one lesson row: time and presence icon, discipline, teacher and room, topic and the
    /// lesson's marks; notes, comment, lateness and the video link show once the row is tapped
    /// (IsDetailVisible).
    /// </summary>
    View LoadLessonTemplate()
    {
        // The page dictionary holds only the two lesson converters, so this key can only come from
        // the application resources. If it is missing, the visibility bindings below get a null
        // converter.
        var availabilityToBool = FindResource("AvailabilityToBool") as IValueConverter;
        var stack = new StackLayout { Spacing = 4, Padding = new Thickness(12, 8), BackgroundColor = Colors.White };

        // The star column gives the time all the width that is left, and the auto column fits the
        // presence icon at the right edge.
        var topGrid = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
        var timeLabel = new Label { FontSize = 12 };
        timeLabel.SetBinding(Label.TextProperty, "Time");
        timeLabel.SetValue(Label.TextColorProperty, FindResource("Neutral400Color"));
        topGrid.Add(timeLabel, 0, 0);
        var presenceLabel = new Label { FontFamily = "FASolidFontFamily", FontSize = 18 };
        // The path "." binds to the whole lesson item, so both converters receive the item itself
        // rather than one of its properties.
        presenceLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("LessonIsPresentToIcon")));
        presenceLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: (IValueConverter)FindResource("LessonIsPresentToColor")));
        topGrid.Add(presenceLabel, 1, 0);
        stack.Children.Add(topGrid);

        var disciplineLabel = new Label { FontSize = 16, FontFamily = "MediumFontFamily" };
        disciplineLabel.SetBinding(Label.TextProperty, "DisciplineName");
        disciplineLabel.SetValue(Label.TextColorProperty, FindResource("Neutral900Color"));
        stack.Children.Add(disciplineLabel);
        stack.Children.Add(CreateLessonLine("TeacherFullName", availabilityToBool));
        stack.Children.Add(CreateLessonLine("ClassroomName", availabilityToBool));
        stack.Children.Add(CreateLessonLine("Topic", availabilityToBool));

        var marks = new HorizontalStackLayout { Spacing = 4 };
        // Each entry in the lesson's Marks collection becomes one bordered label from the template
        // below.
        marks.SetBinding(BindableLayout.ItemsSourceProperty, "Marks");
        BindableLayout.SetItemTemplate(marks, new DataTemplate(() =>
        {
            var markLabel = new Label { FontSize = 9, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center };
            markLabel.SetBinding(Label.TextProperty, "Mark");
            markLabel.SetBinding(Label.TextColorProperty, "MarkColor");
            var markBorder = new Border
            {
                StrokeThickness = 1,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new CornerRadius(5) },
                Content = markLabel
            };
            // The frame and the text share MarkColor, so a mark's outline always matches its text
            // colour.
            markBorder.SetBinding(Border.StrokeProperty, "MarkColor");
            // Every mark border this template creates subscribes the page's
            // SfBorderMark_MeasureInvalidated handler to its own MeasureInvalidated event.
            markBorder.MeasureInvalidated += SfBorderMark_MeasureInvalidated;
            return markBorder;
        }));
        stack.Children.Add(marks);

        var details = new StackLayout { Spacing = 4 };
        // The notes, comment, lateness and video rows stay hidden until the item's IsDetailVisible
        // becomes true.
        details.SetBinding(VisualElement.IsVisibleProperty, "IsDetailVisible");
        details.Children.Add(CreateLessonLine("Notes", availabilityToBool));
        details.Children.Add(CreateLessonLine("Comment", availabilityToBool));
        details.Children.Add(CreateLessonLine("LatenessTimeString", availabilityToBool));
        var videoButton = new Button { Text = "\uF03D", FontFamily = "FASolidFontFamily", BackgroundColor = Colors.Transparent, HorizontalOptions = LayoutOptions.Start };
        videoButton.SetValue(Button.TextColorProperty, FindResource("Primary400Color"));
        videoButton.SetBinding(Button.CommandProperty, "VideoConferenceLinkCommand");
        // The button shows only when the availabilityToBool converter turns VideoConferenceLink
        // into true.
        videoButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("VideoConferenceLink", converter: availabilityToBool));
        details.Children.Add(videoButton);
        stack.Children.Add(details);

        // The outer margin of 8 by 4 spaces the cards apart, and MainBorderStyle comes from
        // whichever dictionary FindResource finds first.
        return new Border
        {
            Margin = new Thickness(8, 4),
            Padding = new Thickness(0),
            Style = FindResource("MainBorderStyle") as Style,
            Content = stack
        };
    }

    /// <summary>
    /// A label bound to one text of the lesson, hidden while that text is empty.
    /// </summary>
    Label CreateLessonLine(string path, IValueConverter? availabilityToBool)
    {
        var label = new Label { FontSize = 14 };
        label.SetBinding(Label.TextProperty, path);
        // The same path is bound twice: once for the text, and once through the converter to
        // decide whether the label is shown.
        label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: availabilityToBool));
        label.SetValue(Label.TextColorProperty, FindResource("Neutral900Color"));
        return label;
    }

    ViewGestures CreateDayButton(string imageFile, LayoutOptions horizontalOptions, string commandPath)
    {
        var behavior = new VGEventToCommandBehavior();
        // The behaviour listens for the Tap event and runs the command found at commandPath on the
        // binding context.
        behavior.SetValue(EventToCommandBehavior.EventNameProperty, "Tap");
        behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);

        var image = new CustomImage
        {
            Source = ImageSource.FromFile(imageFile),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        image.SetValue(CustomImage.ForegroundProperty, FindResource("Neutral400Color"));

        var button = new ViewGestures
        {
            HorizontalOptions = horizontalOptions,
            VerticalOptions = LayoutOptions.Center
        };
        button.Behaviors.Add(behavior);
        button.Content = image;
        return button;
    }

    static void RegisterName(INameScope nameScope, string name, Element element)
    {
        nameScope.RegisterName(name, element);
        // An element that already has a StyleId keeps it; only an unset one takes the registered
        // name.
        if (element.StyleId == null)
            element.StyleId = name;
    }

    object? FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value)) return value;
        // Returns null when there is no current Application or neither dictionary holds the key,
        // so casting callers get null.
        return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) ? value : null;
    }
}

/*
 * Builds in code a popup keypad for entering a mark, then binds it to the given view model. The
 * entry shows Value. Digit keys share NumberCommand and pass their own number, and the remove and
 * complete keys bind their own commands. A repeater lists ClassCharacteristics as tappable tick
 * rows. Each key's content comes from a small factory method wrapped in a DataTemplate, and every
 * key's outline follows MarkColor.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Controls;
using SchoolApp.ViewModels.Diaries;
using Syncfusion.Maui.Buttons;

namespace SchoolApp.Pages.Diaries;

public partial class MarkNumberPopupPage : SchoolApp.Base.Popups.BasePopupPage
{
    private MarkNumberPopupPage Page;
    private Border MainLayout;

    public MarkNumberPopupPage(MarkNumberViewModel vm)
    {
        InitializeComponent();
        // The bindings set up above are only paths, so they resolve against the view model once it
        // becomes the binding context here.
        BindingContext = vm;
    }

    /// <summary>
    /// Grid.Add takes column, then row. Row 0 holds the value display across all four columns. Rows
    /// 1 to 3 hold digits 1 to 9 in a three-by-three block, with remove in column 3 of row 3. Row 4
    /// puts 0 in the middle column, row 5 holds the characteristics list, and row 6 holds complete
    /// in the last column.
    /// </summary>
    private void InitializeComponent()
    {
        var grid = new Grid
        {
            Margin = new Thickness(15),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        var valueEntry = new Entry
        {
            InputTransparent = true,
            HorizontalTextAlignment = TextAlignment.End
        };
        valueEntry.SetBinding(Entry.TextProperty, "Value");
        grid.Add(valueEntry, 0, 0);
        Grid.SetColumnSpan(valueEntry, 4);

        grid.Add(CreateNumberButton(1, LoadOneContent), 0, 1);
        grid.Add(CreateNumberButton(2, LoadTwoContent), 1, 1);
        grid.Add(CreateNumberButton(3, LoadThreeContent), 2, 1);
        grid.Add(CreateNumberButton(4, LoadFourContent), 0, 2);
        grid.Add(CreateNumberButton(5, LoadFiveContent), 1, 2);
        grid.Add(CreateNumberButton(6, LoadSixContent), 2, 2);
        grid.Add(CreateNumberButton(7, LoadSevenContent), 0, 3);
        grid.Add(CreateNumberButton(8, LoadEightContent), 1, 3);
        grid.Add(CreateNumberButton(9, LoadNineContent), 2, 3);
        grid.Add(CreateButton("RemoveCommand", "Neutral600Color", LoadRemoveContent), 3, 3);
        grid.Add(CreateNumberButton(0, LoadZeroContent), 1, 4);

        var characteristicsView = new RepeaterView
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Start
        };
        characteristicsView.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
        characteristicsView.SetValue(StackBase.SpacingProperty, 0d);
        characteristicsView.SetBinding(RepeaterView.ItemsSourceProperty, "ClassCharacteristics", BindingMode.TwoWay);
        characteristicsView.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(LoadCharacteristicTemplate));
        grid.Add(characteristicsView, 0, 5);
        Grid.SetColumnSpan(characteristicsView, 4);

        grid.Add(CreateButton("CompleteCommand", "Neutral600Color", LoadCompleteContent), 3, 6);

        MainLayout = new Border
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(0),
            BackgroundColor = Colors.White,
            Margin = new Thickness(20, 0),
            Content = grid
        };

        Page = this;
        Content = MainLayout;
    }

    private object LoadOneContent() => CreateKeyLabel("1");
    private object LoadTwoContent() => CreateKeyLabel("2");
    private object LoadThreeContent() => CreateKeyLabel("3");
    private object LoadFourContent() => CreateKeyLabel("4");
    private object LoadFiveContent() => CreateKeyLabel("5");
    private object LoadSixContent() => CreateKeyLabel("6");
    private object LoadSevenContent() => CreateKeyLabel("7");
    private object LoadEightContent() => CreateKeyLabel("8");
    private object LoadNineContent() => CreateKeyLabel("9");
    private object LoadZeroContent() => CreateKeyLabel("0");

    /// <summary>
    /// The remove key shows the delete-left glyph in white on its dark background.
    /// </summary>
    private object LoadRemoveContent()
    {
        var label = CreateKeyLabel("\uF55A");
        label.FontFamily = "FASolidFontFamily";
        label.TextColor = Colors.White;
        return label;
    }

    private object LoadCompleteContent() => OkLabelTemplate.CreateContent();

    private Label CreateKeyLabel(string text)
    {
        // The colour is read from application resources with a cast, so a missing key or a
        // non-Color value throws here.
        return new Label
        {
            Text = text,
            FontSize = 18,
            TextColor = (Color)Application.Current.Resources["Neutral900Color"],
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
    }

    /// <summary>
    /// One class characteristic: a tick box image and its name; a tap toggles IsSelected through
    /// the item's SelectCommand.
    /// </summary>
    private object LoadCharacteristicTemplate()
    {
        var grid = new Grid
        {
            Margin = new Thickness(0, 8),
            ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) }
        };
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectCommand");
        grid.GestureRecognizers.Add(tap);

        var image = new CustomImage { Margin = new Thickness(8, 0), VerticalOptions = LayoutOptions.Start, Source = "unchecked_checkbox" };
        image.SetValue(CustomImage.ForegroundProperty, Application.Current.Resources["Neutral400Color"]);
        // When IsSelected turns false, the trigger's setter is withdrawn and the image goes back
        // to the unchecked source set above.
        var selectedTrigger = new DataTrigger(typeof(CustomImage)) { Binding = new Binding("IsSelected"), Value = true };
        selectedTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("checked_checkbox") });
        image.Triggers.Add(selectedTrigger);
        grid.Add(image, 0, 0);

        var nameLabel = new Label { FontSize = 12, Margin = new Thickness(0, 0, 8, 0), TextColor = (Color)Application.Current.Resources["Neutral900Color"] };
        nameLabel.SetBinding(Label.TextProperty, "Name");
        grid.Add(nameLabel, 1, 0);
        return grid;
    }

    /// <summary>
    /// One NumberCommand serves all ten digits. For example, the 7 key executes it with the boxed
    /// int 7 as its parameter.
    /// </summary>
    private SfButton CreateNumberButton(int number, Func<object> loadContent)
    {
        var button = CreateButton("NumberCommand", "PageBackgroundColor", loadContent);
        button.SetValue(SfButton.CommandParameterProperty, number);
        return button;
    }

    private SfButton CreateButton(string commandPath, string backgroundKey, Func<object> loadContent)
    {
        var button = new SfButton
        {
            Margin = new Thickness(5),
            HorizontalOptions = LayoutOptions.Fill
        };
        button.SetBinding(SfButton.CommandProperty, commandPath);
        // The background is copied once from resources rather than bound, so it keeps the value it
        // had when the button was built.
        button.SetValue(SfButton.BackgroundProperty, Application.Current.Resources[backgroundKey]);
        button.SetBinding(SfButton.StrokeProperty, "MarkColor");
        button.SetValue(SfButton.StrokeThicknessProperty, 2d);
        button.SetValue(SfButton.CornerRadiusProperty, new CornerRadius(5));
        button.SetValue(SfButton.ContentProperty, new DataTemplate(loadContent));
        return button;
    }
}

/*
 * Builds the pupil profile screen in code: InitializeComponent registers the label styles, sets
 * the base page's header and bindings, then stacks the photo button, name, subscriptions row,
 * class, birthday and two repeaters into InnerContent. Data arrives only through bindings to the
 * page's binding context, such as Pupil.FullName and Pupil.Documents. The Load methods are item
 * factories wrapped in DataTemplate, and the two repeater templates read styles from the page's
 * Resources that InitializeComponent fills.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.ViewModels.Pupils;
using Syncfusion.Maui.Buttons;

namespace SchoolApp.Pages.Pupils;

public partial class PupilProfilePage : BasePage
{
    private RepeaterView ItemRepeater;

    public PupilProfilePage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Reads the application-wide dictionary, not the page's, for shared colours, images and the
    /// separator style.
    /// </summary>
    private static object AppResource(string key) => Application.Current.Resources[key];

    /// <summary>
    /// Content of the photo button: the pupil's photo, round like the button.
    /// </summary>
    private object LoadPhotoTemplate()
    {
        // The 116 size with a centred 58 radius clip gives a full circle, leaving 2 units per side
        // inside the 120-wide button for its 2-thick stroke.
        var image = new Image
        {
            Aspect = Aspect.AspectFill,
            HeightRequest = 116,
            WidthRequest = 116,
            Clip = new Microsoft.Maui.Controls.Shapes.EllipseGeometry { Center = new Point(58, 58), RadiusX = 58, RadiusY = 58 }
        };
        image.SetBinding(Image.SourceProperty, "Pupil.Photo.StorageURL");
        return image;
    }

    /// <summary>
    /// One custom data line of the pupil: its name over its value.
    /// </summary>
    private object LoadCustomDataTemplate()
    {
        var nameLabel = new Label { FontSize = 12, TextColor = (Color)AppResource("Neutral400Color") };
        nameLabel.SetBinding(Label.TextProperty, "Name");
        // Resources here is the page dictionary created in InitializeComponent.
        var valueLabel = new Label { Style = (Style)Resources["ProfileLabel"] };
        valueLabel.SetBinding(Label.TextProperty, "Value");
        var stack = new StackLayout { Spacing = 2, Padding = new Thickness(16, 8) };
        stack.Children.Add(nameLabel);
        stack.Children.Add(valueLabel);
        return stack;
    }

    /// <summary>
    /// One document of the pupil: file icon, name as a link and the arrow; a tap opens it through
    /// the document's DownloadCommand.
    /// </summary>
    private object LoadDocumentTemplate()
    {
        var grid = new Grid
        {
            Padding = new Thickness(16, 8),
            ColumnSpacing = 8,
            ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }
        };
        var tap = new TapGestureRecognizer();
        // Resolves against each document item, not the page view model, so every row calls its own
        // document's command.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, "DownloadCommand");
        grid.GestureRecognizers.Add(tap);
        grid.Add(new Label { Style = (Style)Resources["IconProfileLabel"], FontFamily = "FASolidFontFamily", Text = "\uf15b" }, 0, 0);
        var nameLabel = new Label { Style = (Style)Resources["ProfileLinkLabel"] };
        nameLabel.SetBinding(Label.TextProperty, "Name");
        grid.Add(nameLabel, 1, 0);
        grid.Add(new Label { Style = (Style)Resources["IconRightProfileLabel"] }, 2, 0);
        return grid;
    }

    /// <summary>
    /// Tells the nullable analysis that ItemRepeater is set on return, so the constructor needs no
    /// null guard.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(ItemRepeater))]
    private void InitializeComponent()
    {
        var resources = new ResourceDictionary();
        Resources = resources;

        var iconProfileLabel = new Style(typeof(Label));
        iconProfileLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = AppResource("Neutral400Color") });
        iconProfileLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
        iconProfileLabel.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
        resources.Add("IconProfileLabel", iconProfileLabel);

        var profileLinkLabel = new Style(typeof(Label));
        profileLinkLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "MediumFontFamily" });
        profileLinkLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = AppResource("Primary400Color") });
        profileLinkLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
        profileLinkLabel.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
        resources.Add("ProfileLinkLabel", profileLinkLabel);

        var profileLabel = new Style(typeof(Label));
        profileLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "MediumFontFamily" });
        profileLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = AppResource("Neutral900Color") });
        profileLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
        profileLabel.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
        resources.Add("ProfileLabel", profileLabel);

        var iconRightProfileLabel = new Style(typeof(Label));
        iconRightProfileLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "FASolidFontFamily" });
        iconRightProfileLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = AppResource("Neutral400Color") });
        iconRightProfileLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
        iconRightProfileLabel.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
        iconRightProfileLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End });
        iconRightProfileLabel.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF054" });
        resources.Add("IconRightProfileLabel", iconRightProfileLabel);

        SetValue(PageHeaderImageSourceProperty, AppResource("TopBarImage"));
        this.SetBinding(IsBusyProperty, "IsBusy");
        SetValue(PageHeaderProperty, LocalizationHelper.PupilProfile);
        this.SetBinding(TopMenuCommandsProperty, "TopMenuCommands");

        var content = new StackLayout();

        var photoButton = new SfButton
        {
            Margin = new Thickness(0, 10, 0, 0),
            HorizontalOptions = LayoutOptions.Center,
            WidthRequest = 120
        };
        photoButton.SetValue(SfButton.BackgroundProperty, Brush.Transparent);
        photoButton.SetValue(SfButton.StrokeProperty, AppResource("Primary400Color"));
        photoButton.SetValue(SfButton.StrokeThicknessProperty, 2d);
        photoButton.SetBinding(SfButton.CommandProperty, "EditPhotoCommand");
        photoButton.SetValue(SfButton.CornerRadiusProperty, new CornerRadius(60));
        photoButton.SetValue(SfButton.ContentProperty, new DataTemplate(LoadPhotoTemplate));
        content.Children.Add(photoButton);

        var nameLabel = new Label
        {
            Margin = new Thickness(0, 10, 0, 10),
            FontSize = 16,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        nameLabel.SetBinding(Label.TextProperty, "Pupil.FullName");
        nameLabel.SetValue(Label.TextColorProperty, AppResource("Neutral400Color"));
        content.Children.Add(nameLabel);

        var subscriptionsGrid = new Grid
        {
            Padding = new Thickness(16),
            ColumnSpacing = 16,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        subscriptionsGrid.SetBinding(IsVisibleProperty, "HasParentSubscriptions");
        var subscriptionsTap = new TapGestureRecognizer();
        subscriptionsTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenSubscriptionsCommand");
        subscriptionsGrid.GestureRecognizers.Add(subscriptionsTap);

        var subscriptionsIcon = new Label
        {
            Style = iconProfileLabel,
            FontFamily = "FASolidFontFamily",
            Text = "\uF07A"
        };
        Grid.SetColumn(subscriptionsIcon, 0);
        subscriptionsGrid.Children.Add(subscriptionsIcon);

        var subscriptionsLabel = new Label
        {
            Style = profileLabel,
            Text = ResourceStrings.Subscriptions
        };
        Grid.SetColumn(subscriptionsLabel, 1);
        subscriptionsGrid.Children.Add(subscriptionsLabel);

        var subscriptionsArrow = new Label { Style = iconRightProfileLabel };
        Grid.SetColumn(subscriptionsArrow, 2);
        subscriptionsGrid.Children.Add(subscriptionsArrow);
        content.Children.Add(subscriptionsGrid);

        var subscriptionsSeparator = new BoxView { Style = (Style)AppResource("SeparatorLine") };
        subscriptionsSeparator.SetBinding(IsVisibleProperty, "HasParentSubscriptions");
        content.Children.Add(subscriptionsSeparator);

        var classGrid = new Grid
        {
            Padding = new Thickness(16),
            ColumnSpacing = 16,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            }
        };
        var classIcon = new Label
        {
            Style = iconProfileLabel,
            FontFamily = "FASolidFontFamily",
            Text = "\uF0C0"
        };
        Grid.SetColumn(classIcon, 0);
        classGrid.Children.Add(classIcon);

        var classLabel = new Label { Style = profileLabel };
        Grid.SetColumn(classLabel, 1);
        var classText = new FormattedString();
        classText.Spans.Add(new Span { Text = LocalizationHelper.Class });
        classText.Spans.Add(new Span { Text = ": " });
        var classNameSpan = new Span();
        classNameSpan.SetBinding(Span.TextProperty, "Pupil.Class.Name");
        classText.Spans.Add(classNameSpan);
        classLabel.FormattedText = classText;
        classGrid.Children.Add(classLabel);
        content.Children.Add(classGrid);

        content.Children.Add(new BoxView { Style = (Style)AppResource("SeparatorLine") });

        var birthdayGrid = new Grid
        {
            Padding = new Thickness(16),
            ColumnSpacing = 16,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            }
        };
        var birthdayIcon = new Label
        {
            Style = iconProfileLabel,
            FontFamily = "FASolidFontFamily",
            Text = "\uF1FD"
        };
        Grid.SetColumn(birthdayIcon, 0);
        birthdayGrid.Children.Add(birthdayIcon);

        var birthdayLabel = new Label { Style = profileLabel };
        Grid.SetColumn(birthdayLabel, 1);
        birthdayLabel.SetBinding(Label.TextProperty, new Binding("Pupil.Birthday", stringFormat: "{0:d MMMM yyyy}"));
        birthdayGrid.Children.Add(birthdayLabel);
        content.Children.Add(birthdayGrid);

        content.Children.Add(new BoxView { Style = (Style)AppResource("SeparatorLine") });

        ItemRepeater = new RepeaterView
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Start
        };
        ItemRepeater.SetBinding(RepeaterView.ItemsSourceProperty, "Pupil.CustomData");
        ItemRepeater.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(LoadCustomDataTemplate));
        content.Children.Add(ItemRepeater);

        var documentsRepeater = new RepeaterView
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Start
        };
        documentsRepeater.SetBinding(RepeaterView.ItemsSourceProperty, "Pupil.Documents");
        documentsRepeater.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(LoadDocumentTemplate));
        content.Children.Add(documentsRepeater);

        InnerContent = content;
    }
}

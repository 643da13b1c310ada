/*
 * The page builds its report list item template in code rather than in markup. The constructor
 * hands LoadReportItemTemplate to the list as a factory, and each call builds a bordered card
 * bound to one report item's caption, name, summary, edit permission and attachments. Photo cells
 * come from CreatePhotoBorder and CreatePhotoImage, and the file list uses LoadFileItemTemplate as
 * a nested template. Page-level commands and the shared photo height are reached by binding with
 * the page itself as source. GetResource resolves colours, styles and the converter from page
 * resources first, then application resources.
 */
using System;
using FFImageLoading.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Behaviours;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Effects;
using SchoolApp.Base.Page;
using SchoolApp.ViewModels;
using Syncfusion.Maui.ListView;

namespace SchoolApp.Pages.PupilReport
{
    public partial class PupilReportListPage : BasePage
    {
        public PupilReportListPage()
        {
            InitializeComponent();
            // Passing the method as a factory means the list calls it to build a separate view
            // tree for each item it shows. It runs after InitializeComponent so that ResultView
            // already exists.
            ResultView.ItemTemplate = new DataTemplate(LoadReportItemTemplate);
        }

        private object LoadReportItemTemplate()
        {
            // Fetched once per card and reused by every visibility binding below. If the key is in
            // neither dictionary, the cast yields null and those bindings carry no converter.
            var availabilityToBool = (IValueConverter)GetResource("AvailabilityToBool");

            // The five auto rows hold the caption, name, summary, photo strip and file list in
            // that order. The star column takes the text and the auto column holds the edit
            // control.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                }
            };

            var captionLabel = new Label
            {
                FontSize = 13,
                TextColor = (Color)GetResource("Neutral400Color"),
                FontFamily = "RegularFontFamily",
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(8)
            };
            // String paths here are relative to the list item, which is the binding context the
            // list assigns to each created card.
            captionLabel.SetBinding(Label.TextProperty, "Caption");
            Grid.SetRow(captionLabel, 0);
            Grid.SetColumn(captionLabel, 0);
            Grid.SetColumnSpan(captionLabel, 2);
            grid.Children.Add(captionLabel);

            var nameLabel = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)GetResource("Neutral900Color"),
                FontFamily = "BoldFontFamily",
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(8, 0, 8, 8)
            };
            nameLabel.SetBinding(Label.TextProperty, "FullName");
            Grid.SetRow(nameLabel, 1);
            Grid.SetColumn(nameLabel, 0);
            Grid.SetColumnSpan(nameLabel, 2);
            grid.Children.Add(nameLabel);

            var summaryLabel = new CustomMessagesHyperLinkLabel
            {
                FontSize = 12,
                TextColor = (Color)GetResource("Neutral900Color"),
                FontFamily = "RegularFontFamily",
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(8, 0, 8, 8)
            };
            // Only the summary is confined to column 0. The caption and name span both columns.
            summaryLabel.SetBinding(CustomMessagesHyperLinkLabel.AutoParseTextProperty, "Summary");
            Grid.SetRow(summaryLabel, 2);
            Grid.SetColumn(summaryLabel, 0);
            grid.Children.Add(summaryLabel);

            var editBehavior = new VGEventToCommandBehavior();
            // The behaviour is configured with the event name Tap and attached to the edit control
            // further down.
            editBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Tap");
            // Using the page as the binding source resolves EditCommand on the page's view model,
            // not on the item. The item has its own binding context, so a plain path would look
            // for the command on the item instead.
            editBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.EditCommand", source: this));
            // The "." path passes the whole report item as the command parameter, so EditCommand
            // receives the tapped item.
            editBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));

            var editButton = new ViewGestures
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 0, 8, 8),
                Content = new Label
                {
                    LineHeight = 1.5,
                    TextColor = (Color)GetResource("Neutral400Color"),
                    FontSize = 16,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(7),
                    FontFamily = "FASolidFontFamily",
                    Text = "\uF304"
                }
            };
            // The control is hidden for items whose IsEditAllowed is false.
            editButton.SetBinding(VisualElement.IsVisibleProperty, "IsEditAllowed");
            editButton.Behaviors.Add(editBehavior);
            Grid.SetRow(editButton, 0);
            // Spanning rows 0 to 2 places the control beside the caption, name and summary block
            // rather than inside one row.
            Grid.SetRowSpan(editButton, 3);
            Grid.SetColumn(editButton, 1);
            grid.Children.Add(editButton);

            // Three equal star columns split the width left after the margin and the two gaps. For
            // example, a 300-wide card minus 16 of margin and 16 of spacing gives about 89 per
            // photo.
            var photosGrid = new Grid
            {
                ColumnSpacing = 8,
                Margin = new Thickness(8),
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                }
            };
            // The strip as a whole depends on the converter's result for Attachments.Photos. Each
            // cell is then shown or hidden separately by its own photo value.
            photosGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Attachments.Photos", converter: availabilityToBool));
            Grid.SetRow(photosGrid, 3);
            Grid.SetColumnSpan(photosGrid, 2);

            // The first two cells wrap the image directly. The third wraps a grid so that an
            // overlay can sit above its image.
            var firstPhoto = CreatePhotoBorder("Attachments.Photo1", availabilityToBool, CreatePhotoImage("Attachments.Photo1"));
            Grid.SetColumn(firstPhoto, 0);
            photosGrid.Children.Add(firstPhoto);

            var secondPhoto = CreatePhotoBorder("Attachments.Photo2", availabilityToBool, CreatePhotoImage("Attachments.Photo2"));
            Grid.SetColumn(secondPhoto, 1);
            photosGrid.Children.Add(secondPhoto);

            var morePhotosLabel = new Label
            {
                FontFamily = "MediumFontFamily",
                FontSize = 18,
                TextColor = (Color)GetResource("Neutral000Color"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The label text is assembled as "+", the MorePhotos value, two spaces, then a glyph
            // from the icon font. For example, a MorePhotos value of 4 reads "+4" followed by the
            // glyph.
            var morePhotosCount = new Span();
            morePhotosCount.SetBinding(Span.TextProperty, "Attachments.MorePhotos");
            var morePhotosText = new FormattedString();
            morePhotosText.Spans.Add(new Span { Text = "+" });
            morePhotosText.Spans.Add(morePhotosCount);
            morePhotosText.Spans.Add(new Span { Text = "  " });
            morePhotosText.Spans.Add(new Span { Text = "\uF302", FontFamily = "FASolidFontFamily", FontSize = 20 });
            morePhotosLabel.FormattedText = morePhotosText;

            // InputTransparent lets taps pass through the dimmed overlay to the third image, so
            // its click effect still responds when the overlay covers it.
            var morePhotosOverlay = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = (Color)GetResource("Neutral900Color"),
                Opacity = 0.7,
                InputTransparent = true
            };
            // The overlay's visibility follows the converter's result for MorePhotos. When the
            // overlay is hidden, the third cell shows only its image.
            morePhotosOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("Attachments.MorePhotos", converter: availabilityToBool));
            morePhotosOverlay.Children.Add(morePhotosLabel);

            var thirdPhotoContent = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            thirdPhotoContent.Children.Add(CreatePhotoImage("Attachments.Photo3"));
            // Children added later draw on top, so the overlay has to be added after the image.
            thirdPhotoContent.Children.Add(morePhotosOverlay);

            var thirdPhoto = CreatePhotoBorder("Attachments.Photo3", availabilityToBool, thirdPhotoContent);
            Grid.SetColumn(thirdPhoto, 2);
            photosGrid.Children.Add(thirdPhoto);

            grid.Children.Add(photosGrid);

            var filesLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 8,
                Margin = new Thickness(5)
            };
            // BindableLayout creates one view per entry in Attachments.Files, using
            // LoadFileItemTemplate, and shows them all inside the card.
            filesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Attachments.Files");
            filesLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Attachments.Files", converter: availabilityToBool));
            BindableLayout.SetItemTemplate(filesLayout, new DataTemplate(LoadFileItemTemplate));
            Grid.SetRow(filesLayout, 4);
            Grid.SetColumnSpan(filesLayout, 2);
            grid.Children.Add(filesLayout);

            // The Border is the card's root. Properties set here take precedence over the same
            // properties in MainBorderStyle, and the zero padding lets the grid reach the edges.
            return new Border
            {
                StyleId = "frame",
                Padding = new Thickness(0),
                Margin = new Thickness(8, 4, 8, 4),
                BackgroundColor = Colors.White,
                Style = (Style)GetResource("MainBorderStyle"),
                Content = grid
            };
        }

        /// <summary>
        /// Wraps a photo cell with 8-unit rounded corners and no stroke. Visibility is bound to the
        /// same photo path the content uses, so a cell the converter rejects hides its background
        /// along with the image.
        /// </summary>
        private Border CreatePhotoBorder(string photoPath, IValueConverter availabilityToBool, View content)
        {
            var border = new Border
            {
                BackgroundColor = (Color)GetResource("Neutral000Color"),
                StrokeThickness = 0,
                Padding = new Thickness(0),
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(8) },
                Content = content
            };
            // The path is relative to the item, the same one passed to CreatePhotoImage, so the
            // cell and its image track the same photo.
            border.SetBinding(VisualElement.IsVisibleProperty, new Binding(photoPath, converter: availabilityToBool));
            return border;
        }

        /// <summary>
        /// Builds one image for the photo at photoPath. Each binding appends to that path, so
        /// "Attachments.Photo1" becomes "Attachments.Photo1.FileStorageModel.PreviewStorageURL" for
        /// the source.
        /// </summary>
        private CachedImage CreatePhotoImage(string photoPath)
        {
            // Downsampling to the view size decodes the preview at display size rather than at
            // full resolution.
            var image = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true,
                BackgroundColor = (Color)GetResource("PageBackgroundColor")
            };
            // The height comes from the page's view model, so every photo in every card shares one
            // height. The width comes from the star column.
            image.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.ItemHeight", source: this));
            image.SetBinding(CachedImage.SourceProperty, photoPath + ".FileStorageModel.PreviewStorageURL");
            // The effect receives the photo's storage model and the page's ShowPhotoCommand. Its
            // parameter is the photo object at photoPath, not the whole report item.
            image.SetBinding(FileStorageEffect.FileStorageProperty, photoPath + ".FileStorageModel");
            image.SetBinding(FileStorageEffect.ClickCommandProperty, new Binding("BindingContext.ShowPhotoCommand", source: this));
            image.SetBinding(FileStorageEffect.ClickCommandParameterProperty, photoPath);
            // The effect is added after its attached properties are bound.
            image.Effects.Add(new FileStorageEffect());
            return image;
        }

        /// <summary>
        /// One attached file: the file icon in a circle and the file name, opening the file through
        /// the page's ShowFileCommand, as in the page's file list.
        /// </summary>
        private object LoadFileItemTemplate()
        {
            // Attaching the effect to the row makes both the icon and the name one click target.
            // The page source still resolves ShowFileCommand from the page even though this
            // template is nested inside a card.
            var layout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start };
            layout.SetBinding(FileStorageEffect.FileStorageProperty, "FileStorageModel");
            layout.SetBinding(FileStorageEffect.ClickCommandProperty, new Binding("BindingContext.ShowFileCommand", source: this));
            // The "." path passes the file entry itself to the command, not the report item that
            // owns it.
            layout.SetBinding(FileStorageEffect.ClickCommandParameterProperty, ".");
            layout.Effects.Add(new FileStorageEffect());

            layout.Children.Add(new Label
            {
                Text = "\uf15b",
                FontFamily = "FASolidFontFamily",
                FontSize = 12,
                TextColor = (Color)GetResource("Primary400Color"),
                VerticalOptions = LayoutOptions.Center
            });
            var nameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                LineHeight = 1.5,
                Margin = new Thickness(8, 0, 0, 0)
            };
            // The name is read from the entry's storage model, the same object the effect
            // receives.
            nameLabel.SetBinding(Label.TextProperty, "FileStorageModel.Name");
            layout.Children.Add(nameLabel);
            return layout;
        }

        /// <summary>
        /// Page resources are checked first, so a page key shadows an application key of the same
        /// name. Callers cast the result directly, so a missing key reaches them as null.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // Application.Current may be null, and the null-conditional access then skips the
            // application lookup.
            var appResources = Application.Current?.Resources;
            if (appResources != null && appResources.TryGetValue(key, out value))
                return value;

            // Reached only when neither dictionary has the key.
            return null;
        }
    }
}

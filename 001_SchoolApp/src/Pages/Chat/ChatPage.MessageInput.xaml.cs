/*
 * Builds the chat page's message-input footer entirely in code and returns it as one Grid. The top
 * row holds either a reply preview or an edit header, the middle row holds the editor, and the
 * bottom row holds the attachment buttons, with the send button to the right of both. Every
 * visible state, text and command comes from string-path bindings, which resolve against whatever
 * BindingContext the returned tree inherits. Colours and converters come through FindResource,
 * which checks the page first and then the application.
 */
namespace SchoolApp.Pages.Chat;

using Base.Page;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base;

/// <summary>
/// The message input area, the list's footer (ChatPage.xaml.cs sets it).
/// </summary>
public partial class ChatPage : BasePage
{
    /// <summary>
    /// Looks the key up in this page's resources first, so a page-level entry overrides an
    /// application-level one with the same key. Callers cast the result with as, so a missing key
    /// or a value of another type becomes null instead of throwing.
    /// </summary>
    private object FindResource(string key)
    {
        if (this.Resources.TryGetValue(key, out var value)) return value;

        // The null-conditional skips the fallback entirely when there is no current application.
        Application.Current?.Resources.TryGetValue(key, out value);
        return value;
    }

    /// <summary>
    /// Builds a binding whose converter is fetched by resource key; if the key is missing or not an
    /// IValueConverter, the converter is null and the raw value is bound.
    /// </summary>
    private Binding ConverterBinding(string path, string converterKey, object parameter = null)
    {
        return new Binding(path, converter: this.FindResource(converterKey) as IValueConverter, converterParameter: parameter);
    }

    /// <summary>
    /// Each call builds a fresh tree and attaches new handlers and gesture recognizers, so the
    /// caller should install the result once.
    /// </summary>
    private Grid CreateMessageInputView()
    {
        // One accent colour is shared by the reply icon, the reply bar and the reply sender name.
        var accentColor = Color.FromArgb("#2196F3");

        // Rows are Auto and the first column is Star, so the editor column takes all width left
        // after the send button's Auto column.
        var root = new Grid
        {
            Padding = new Thickness(5),
            BackgroundColor = this.FindResource("Neutral50Color") as Color,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
            },
        };

        // Reply preview
        var replyGrid = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Auto) },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
            },
            ColumnSpacing = 5,
            Margin = new Thickness(5),
        };
        // Row 0, column 0 is shared with the edit header; only their IsReplyingMode and
        // IsEditingMode bindings keep them from overlapping visually.
        Grid.SetColumn(replyGrid, 0);
        Grid.SetRow(replyGrid, 0);
        replyGrid.SetBinding(VisualElement.IsVisibleProperty, "IsReplyingMode");

        var replyIcon = new Label
        {
            Text = "\uF3E5",
            FontFamily = "FASolidFontFamily",
            VerticalOptions = LayoutOptions.Center,
            TextColor = accentColor,
        };
        Grid.SetColumn(replyIcon, 0);
        replyGrid.Children.Add(replyIcon);

        // Two units wide with no height set, so it stretches to the row height as a vertical bar
        // beside the reply content.
        var replyLine = new BoxView
        {
            WidthRequest = 2,
            Color = accentColor,
        };
        Grid.SetColumn(replyLine, 1);
        replyGrid.Children.Add(replyLine);

        var replyMediaStack = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 5,
            Margin = new Thickness(0, 0, 0, 5),
        };
        Grid.SetColumn(replyMediaStack, 2);

        var replyPhoto = new FFImageLoading.Maui.CachedImage
        {
            WidthRequest = 35,
            HeightRequest = 35,
            Aspect = Aspect.AspectFill,
            DownsampleToViewSize = true,
            BackgroundColor = Colors.Transparent,
        };
        // Photo replies show the stored preview URL, while video replies further down bind a
        // different path, ReplyMessageFile.PreviewImage.
        replyPhoto.SetBinding(FFImageLoading.Maui.CachedImage.SourceProperty, "ReplyMessageFile.FileStorageModel.PreviewStorageURL");
        // The converter parameter picks which content type this element answers to; the video grid
        // and the file row reuse the same converter with "video" and "file".
        replyPhoto.SetBinding(VisualElement.IsVisibleProperty, this.ConverterBinding("ReplyContentType", "ReplyTypeToBoolConverter", "photo"));
        replyMediaStack.Children.Add(replyPhoto);

        var replyVideo = new Grid();
        replyVideo.SetBinding(VisualElement.IsVisibleProperty, this.ConverterBinding("ReplyContentType", "ReplyTypeToBoolConverter", "video"));

        var replyVideoPreview = new FFImageLoading.Maui.CachedImage
        {
            WidthRequest = 35,
            HeightRequest = 35,
            Aspect = Aspect.AspectFill,
            DownsampleToViewSize = true,
            BackgroundColor = Colors.Transparent,
        };
        replyVideoPreview.SetBinding(FFImageLoading.Maui.CachedImage.SourceProperty, "ReplyMessageFile.PreviewImage");
        replyVideo.Children.Add(replyVideoPreview);

        // InputTransparent lets touches on the overlay glyph reach the thumbnail beneath it.
        replyVideo.Children.Add(new Label
        {
            Text = "\uF144",
            FontFamily = "FASolidFontFamily",
            FontSize = 12,
            TextColor = Colors.White,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            InputTransparent = true,
        });
        replyMediaStack.Children.Add(replyVideo);
        replyGrid.Children.Add(replyMediaStack);

        var replyTextStack = new StackLayout
        {
            Spacing = 5,
            Margin = new Thickness(0, 0, 0, 5),
            VerticalOptions = LayoutOptions.Center,
        };
        Grid.SetColumn(replyTextStack, 3);

        var replyTo = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Start,
            FontSize = 11,
            TextColor = accentColor,
            FontAttributes = FontAttributes.Bold,
            FontFamily = "Arial",
        };
        replyTo.SetBinding(Label.TextProperty, "ReplyMessageTo");
        replyTextStack.Children.Add(replyTo);

        var replyMessage = new Label
        {
            FontSize = 11,
            FontFamily = "Arial",
            VerticalOptions = LayoutOptions.Start,
        };
        // The message text passes through a trimming converter for display, and the same
        // ReplyMessage value also drives visibility on the next line.
        replyMessage.SetBinding(Label.TextProperty, this.ConverterBinding("ReplyMessage", "MessagePreviewTrimmerConverter"));
        replyMessage.SetBinding(VisualElement.IsVisibleProperty, this.ConverterBinding("ReplyMessage", "AvailabilityToBool"));
        replyTextStack.Children.Add(replyMessage);

        var replyFileStack = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 5,
        };
        // The file row shows a glyph plus the stored file name and appears only for the "file"
        // content type.
        replyFileStack.SetBinding(VisualElement.IsVisibleProperty, this.ConverterBinding("ReplyContentType", "ReplyTypeToBoolConverter", "file"));

        replyFileStack.Children.Add(new Label
        {
            Text = "\uF15B",
            VerticalOptions = LayoutOptions.Center,
            FontSize = 17,
            TextColor = this.FindResource("Neutral900Color") as Color,
            FontFamily = "FAMediumFontFamily",
        });

        var replyFileName = new Label
        {
            FontSize = 11,
            FontFamily = "Arial",
            VerticalOptions = LayoutOptions.Center,
        };
        replyFileName.SetBinding(Label.TextProperty, "ReplyMessageFile.FileStorageModel.Name");
        replyFileStack.Children.Add(replyFileName);

        replyTextStack.Children.Add(replyFileStack);
        replyGrid.Children.Add(replyTextStack);

        var cancelReply = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Start,
            FontFamily = "FASolidFontFamily",
            Text = "\uF00D",
            Margin = new Thickness(0),
            TextColor = this.FindResource("Neutral400Color") as Color,
            FontSize = 20,
        };
        // Column 4 is the Star column, and HorizontalOptions End pins the close glyph to the right
        // edge however wide the reply content is.
        Grid.SetColumn(cancelReply, 4);
        var cancelReplyTap = new TapGestureRecognizer();
        // Tapping the close glyph runs CancelReplyingCommand from the binding context; the edit
        // header below uses the same pattern with CancelEditingCommand.
        cancelReplyTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelReplyingCommand");
        cancelReply.GestureRecognizers.Add(cancelReplyTap);
        replyGrid.Children.Add(cancelReply);

        root.Children.Add(replyGrid);

        // Editing header
        var editGrid = new Grid();
        // Occupies the same cell as the reply preview, so both modes being true at once would draw
        // them on top of each other.
        Grid.SetColumn(editGrid, 0);
        Grid.SetRow(editGrid, 0);
        editGrid.SetBinding(VisualElement.IsVisibleProperty, "IsEditingMode");

        editGrid.Children.Add(new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            Text = SchoolApp.Resx.ResourceStrings.EditMessage,
            FontSize = 11,
            Margin = new Thickness(0, 0, 0, 5),
        });

        var cancelEdit = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            FontFamily = "FASolidFontFamily",
            Text = "\uF00D",
            Margin = new Thickness(0, 0, 0, 5),
            TextColor = this.FindResource("Neutral400Color") as Color,
            FontSize = 20,
        };
        var cancelEditTap = new TapGestureRecognizer();
        cancelEditTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelEditingCommand");
        cancelEdit.GestureRecognizers.Add(cancelEditTap);
        editGrid.Children.Add(cancelEdit);

        root.Children.Add(editGrid);

        // Message editor
        var editor = new Editor
        {
            Placeholder = SchoolApp.Resx.ResourceStrings.EnterYourMessage,
            FontSize = 15,
            FontFamily = "Arial",
        };
        Grid.SetColumn(editor, 0);
        Grid.SetRow(editor, 1);
        // Editor.Text binds two-way by default, so typed text flows back into NewText, which also
        // gates the send button.
        editor.SetBinding(Editor.TextProperty, "NewText");
        // Both handlers live in another part of ChatPage and are added on every call to this
        // method.
        editor.Focused += this.Editor_Focused;
        editor.TextChanged += this.Editor_TextChanged;
        // Auto-sizing is switched through a converter driven by IsMaxHeightReached, while the
        // height cap itself comes from MaximumEditorSize.
        editor.SetBinding(Editor.AutoSizeProperty, this.ConverterBinding("IsMaxHeightReached", "BoolToAutoSizeConverter"));
        editor.SetBinding(VisualElement.MaximumHeightRequestProperty, "MaximumEditorSize");

        // When IsEditingMode matches the trigger value, the enter action applies a
        // FocusTriggerAction with Focused set to true to this editor.
        var editingTrigger = new DataTrigger(typeof(Editor))
        {
            Binding = new Binding("IsEditingMode"),
            Value = "True",
        };
        editingTrigger.EnterActions.Add(new SchoolApp.Base.TriggerAction.FocusTriggerAction { Focused = true });
        editor.Triggers.Add(editingTrigger);

        root.Children.Add(editor);

        // Attachment buttons
        var attachments = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
        };
        Grid.SetColumn(attachments, 0);
        Grid.SetRow(attachments, 2);

        // Each button binds one command path by name, and its content is built by a factory
        // wrapped in a DataTemplate.
        attachments.Children.Add(CreateAttachmentButton("TakePhotoCommand", new DataTemplate(this.CreateTakePhotoButtonContent)));
        attachments.Children.Add(CreateAttachmentButton("SendPhotoCommand", new DataTemplate(this.CreateSendPhotoButtonContent)));
        attachments.Children.Add(CreateAttachmentButton("SendVideoCommand", new DataTemplate(this.CreateSendVideoButtonContent)));
        attachments.Children.Add(CreateAttachmentButton("SendFileCommand", new DataTemplate(this.CreateSendFileButtonContent)));

        root.Children.Add(attachments);

        // Send button
        var sendGrid = new Grid();
        // Spanning rows 1 and 2 keeps the send button beside both the editor and the attachment
        // row.
        Grid.SetColumn(sendGrid, 1);
        Grid.SetRow(sendGrid, 1);
        Grid.SetRowSpan(sendGrid, 2);
        // The send area is disabled whenever AvailabilityToBool reports NewText as unavailable,
        // which also blocks its tap gesture.
        sendGrid.SetBinding(VisualElement.IsEnabledProperty, this.ConverterBinding("NewText", "AvailabilityToBool"));

        var sendTap = new TapGestureRecognizer();
        sendTap.SetBinding(TapGestureRecognizer.CommandProperty, "SendMessageCommand");
        sendGrid.GestureRecognizers.Add(sendTap);

        // The image requests 72 by 72, and the negative margin of 8 on every side shrinks its
        // layout footprint to 56 by 56, so the drawn icon overflows its cell.
        sendGrid.Children.Add(new Image
        {
            Source = ImageSource.FromFile("send_icon"),
            HeightRequest = 72,
            WidthRequest = 72,
            Margin = new Thickness(-8),
        });

        root.Children.Add(sendGrid);

        return root;
    }

    /// <summary>
    /// The three glyph buttons share CreateAttachmentIcon, and the file button uses a separate
    /// label factory.
    /// </summary>
    private View CreateTakePhotoButtonContent() => CreateAttachmentIcon("\uF030");

    private View CreateSendPhotoButtonContent() => CreateAttachmentIcon("\uF03E");

    private View CreateSendVideoButtonContent() => CreateAttachmentIcon("\uF03D");

    private View CreateSendFileButtonContent() => CreateFileIconLabel();

    /// <summary>
    /// Gives every glyph button the same font, size, centring and Neutral400Color, which is null if
    /// the resource is missing.
    /// </summary>
    private Label CreateAttachmentIcon(string glyph)
    {
        return new Label
        {
            LineHeight = 1.5,
            FontSize = 21d,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            FontFamily = "FASolidFontFamily",
            TextColor = this.FindResource("Neutral400Color") as Color,
            Text = glyph,
        };
    }

    /// <summary>
    /// Static because it needs no page state: the command binding resolves against the button's
    /// inherited BindingContext. The 36-unit size minus 6 of padding on each side leaves 24 units
    /// for the templated icon.
    /// </summary>
    private static Syncfusion.Maui.Buttons.SfButton CreateAttachmentButton(string commandPath, DataTemplate content)
    {
        var button = new Syncfusion.Maui.Buttons.SfButton
        {
            Background = Brush.Transparent,
            Padding = new Thickness(6),
            WidthRequest = 36,
            HeightRequest = 36,
            Content = content,
        };
        // The binding uses ButtonBase.CommandProperty, so the command's CanExecute state can
        // enable or disable the button.
        button.SetBinding(Syncfusion.Maui.Core.ButtonBase.CommandProperty, commandPath);
        return button;
    }
}

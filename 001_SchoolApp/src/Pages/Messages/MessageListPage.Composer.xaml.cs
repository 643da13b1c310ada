/*
 * Builds, in code, the message composer for the message list page: a grid with a reply or edit
 * banner on top, a text editor, a row of attachment buttons and a send button beside them. Nearly
 * every element takes its content, visibility or command from string bindings with no explicit
 * source. The grid therefore only works once it inherits a binding context that exposes paths such
 * as NewText, IsReplyingMode and SendMessageCommand. Colours and converters come through
 * FindComposerResource, which checks the page's resources before the application's. The attachment
 * buttons get their icons as templates built by small factory methods.
 */
using FFImageLoading.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Page;
using SchoolApp.Base.TriggerAction;
using SchoolApp.Resx;
using Syncfusion.Maui.Buttons;
using System;

namespace SchoolApp.Pages.Messages
{
    public partial class MessageListPage : BasePage
    {
        /// <summary>
        /// Shared by the reply icon, the divider bar and the recipient name, so the reply banner
        /// uses a single accent colour. It is static because it never varies per page.
        /// </summary>
        private static readonly Color ReplyAccentColor = Color.FromArgb("#2196F3");

        /// <summary>
        /// Returns a new composer grid on every call, with no caching. The layout has three auto
        /// rows and two columns, one star and one auto. Row 0 holds the reply and edit banners, row
        /// 1 the editor and row 2 the attachment buttons. The send button fills the auto column
        /// across rows 1 and 2, so the text areas stretch while the send button keeps its own
        /// width.
        /// </summary>
        private Grid CreateMessageComposerView()
        {
            var composerGrid = new Grid
            {
                Padding = new Thickness(5),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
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
            // Set through the resource lookup rather than as a literal, so a page-level
            // Neutral50Color overrides the application one.
            composerGrid.SetValue(VisualElement.BackgroundColorProperty, FindComposerResource("Neutral50Color"));

            // Reply banner
            var replyGrid = new Grid
            {
                RowDefinitions = { new RowDefinition(GridLength.Auto) },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star)
                },
                ColumnSpacing = 5,
                Margin = new Thickness(5)
            };
            // Five columns hold the icon, the divider, the media preview and the text, and a final
            // star column takes the remaining width.
            Grid.SetColumn(replyGrid, 0);
            Grid.SetRow(replyGrid, 0);
            // Shown only while the bound IsReplyingMode is true. The editing banner occupies the
            // same cell, so these two visibility flags decide which banner appears.
            replyGrid.SetBinding(VisualElement.IsVisibleProperty, "IsReplyingMode");

            var replyIcon = new Label
            {
                Text = "\uF3E5",
                FontFamily = "FASolidFontFamily",
                VerticalOptions = LayoutOptions.Center,
                TextColor = ReplyAccentColor
            };
            Grid.SetColumn(replyIcon, 0);
            replyGrid.Children.Add(replyIcon);

            // A 2-unit-wide bar in the accent colour separates the reply icon from the quoted
            // content.
            var replyLine = new BoxView
            {
                WidthRequest = 2,
                Color = ReplyAccentColor
            };
            Grid.SetColumn(replyLine, 1);
            replyGrid.Children.Add(replyLine);

            var replyMediaStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Margin = new Thickness(0, 0, 0, 5)
            };
            Grid.SetColumn(replyMediaStack, 2);

            // DownsampleToViewSize has the image decoded at the 35x35 view size rather than at
            // full resolution, which keeps the thumbnail cheap.
            var replyPhoto = new CachedImage
            {
                WidthRequest = 35,
                HeightRequest = 35,
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true,
                BackgroundColor = Colors.Transparent
            };
            // Photos preview from the stored file's preview URL, whereas the video thumbnail below
            // binds to ReplyMessageFile.PreviewImage on the same reply file.
            replyPhoto.SetBinding(CachedImage.SourceProperty, "ReplyMessageFile.FileStorageModel.PreviewStorageURL");
            // The photo, video and file previews all bind ReplyContentType through the same
            // converter and differ only in the parameter (photo, video or file). The converter's
            // answer for the current content type therefore decides which of them are visible.
            replyPhoto.SetBinding(VisualElement.IsVisibleProperty, new Binding("ReplyContentType",
                converter: (IValueConverter)FindComposerResource("ReplyTypeToBoolConverter"), converterParameter: "photo"));
            replyMediaStack.Children.Add(replyPhoto);

            var replyVideoGrid = new Grid();
            replyVideoGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ReplyContentType",
                converter: (IValueConverter)FindComposerResource("ReplyTypeToBoolConverter"), converterParameter: "video"));

            var replyVideoPreview = new CachedImage
            {
                WidthRequest = 35,
                HeightRequest = 35,
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true,
                BackgroundColor = Colors.Transparent
            };
            replyVideoPreview.SetBinding(CachedImage.SourceProperty, "ReplyMessageFile.PreviewImage");
            replyVideoGrid.Children.Add(replyVideoPreview);

            // This glyph is centred over the video thumbnail. InputTransparent lets touches pass
            // through it to the elements underneath.
            replyVideoGrid.Children.Add(new Label
            {
                Text = "\uF144",
                FontFamily = "FASolidFontFamily",
                FontSize = 12,
                TextColor = Colors.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true
            });
            replyMediaStack.Children.Add(replyVideoGrid);
            replyGrid.Children.Add(replyMediaStack);

            var replyTextStack = new StackLayout
            {
                Spacing = 5,
                Margin = new Thickness(0, 0, 0, 5),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(replyTextStack, 3);

            var replyToLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                FontSize = 11,
                TextColor = ReplyAccentColor,
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Arial"
            };
            // The recipient of the quoted message, shown in bold accent colour above the quoted
            // text.
            replyToLabel.SetBinding(Label.TextProperty, "ReplyMessageTo");
            replyTextStack.Children.Add(replyToLabel);

            var replyMessageLabel = new Label
            {
                FontSize = 11,
                FontFamily = "Arial",
                VerticalOptions = LayoutOptions.Start
            };
            // The text goes through MessagePreviewTrimmerConverter for display, while visibility
            // applies AvailabilityToBool to the raw ReplyMessage value. Whether the label shows is
            // therefore decided by the untrimmed value, not by the trimmed text.
            replyMessageLabel.SetBinding(Label.TextProperty, new Binding("ReplyMessage",
                converter: (IValueConverter)FindComposerResource("MessagePreviewTrimmerConverter")));
            replyMessageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ReplyMessage",
                converter: (IValueConverter)FindComposerResource("AvailabilityToBool")));
            replyTextStack.Children.Add(replyMessageLabel);

            var replyFileStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };
            replyFileStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ReplyContentType",
                converter: (IValueConverter)FindComposerResource("ReplyTypeToBoolConverter"), converterParameter: "file"));

            var replyFileIcon = new Label
            {
                Text = "\uF15B",
                VerticalOptions = LayoutOptions.Center,
                FontSize = 17,
                FontFamily = "FAMediumFontFamily"
            };
            replyFileIcon.SetValue(Label.TextColorProperty, FindComposerResource("Neutral900Color"));
            replyFileStack.Children.Add(replyFileIcon);

            var replyFileName = new Label
            {
                FontSize = 11,
                FontFamily = "Arial",
                VerticalOptions = LayoutOptions.Center
            };
            // Shows the attachment's stored file name next to the file glyph.
            replyFileName.SetBinding(Label.TextProperty, "ReplyMessageFile.FileStorageModel.Name");
            replyFileStack.Children.Add(replyFileName);

            replyTextStack.Children.Add(replyFileStack);
            replyGrid.Children.Add(replyTextStack);

            var cancelReplyIcon = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                FontFamily = "FASolidFontFamily",
                Text = "\uF00D",
                Margin = new Thickness(0),
                FontSize = 20
            };
            // Placed in the star column with HorizontalOptions End, so the cancel icon sits at the
            // right edge of the banner.
            Grid.SetColumn(cancelReplyIcon, 4);
            cancelReplyIcon.SetValue(Label.TextColorProperty, FindComposerResource("Neutral400Color"));
            var cancelReplyTap = new TapGestureRecognizer();
            // Tapping runs the bound CancelReplyingCommand. The label has no handler of its own,
            // so any change such as hiding the banner depends on that command updating
            // IsReplyingMode.
            cancelReplyTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelReplyingCommand");
            cancelReplyIcon.GestureRecognizers.Add(cancelReplyTap);
            replyGrid.Children.Add(cancelReplyIcon);

            composerGrid.Children.Add(replyGrid);

            // Editing banner
            var editGrid = new Grid();
            Grid.SetColumn(editGrid, 0);
            Grid.SetRow(editGrid, 0);
            // The edit banner puts a hint label and a cancel icon in one cell, aligned to opposite
            // sides. It is visible only while IsEditingMode is true.
            editGrid.SetBinding(VisualElement.IsVisibleProperty, "IsEditingMode");

            editGrid.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = ResourceStrings.EditMessage,
                FontSize = 11,
                Margin = new Thickness(0, 0, 0, 5)
            });

            var cancelEditIcon = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "FASolidFontFamily",
                Text = "\uF00D",
                Margin = new Thickness(0, 0, 0, 5),
                FontSize = 20
            };
            cancelEditIcon.SetValue(Label.TextColorProperty, FindComposerResource("Neutral400Color"));
            var cancelEditTap = new TapGestureRecognizer();
            // Cancelling an edit goes through CancelEditingCommand, in the same way as the reply
            // banner's cancel icon.
            cancelEditTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelEditingCommand");
            cancelEditIcon.GestureRecognizers.Add(cancelEditTap);
            editGrid.Children.Add(cancelEditIcon);

            composerGrid.Children.Add(editGrid);

            // Message editor
            var messageEditor = new Editor
            {
                Placeholder = ResourceStrings.EnterYourMessage,
                FontSize = 15,
                FontFamily = "Arial"
            };
            Grid.SetColumn(messageEditor, 0);
            Grid.SetRow(messageEditor, 1);
            // The Editor text binds two-way by default, so NewText holds the draft and also drives
            // the send button's enabled state further down.
            messageEditor.SetBinding(Editor.TextProperty, "NewText");
            // Subscribes page handlers to this editor's focus and text changes. A fresh editor is
            // subscribed on every call to this method.
            messageEditor.Focused += Editor_Focused;
            messageEditor.TextChanged += Editor_TextChanged;
            // Auto-sizing is switched from IsMaxHeightReached through BoolToAutoSizeConverter,
            // while MaximumEditorSize caps the height. This lets growth be turned off once the
            // view model reports that the editor has reached its maximum height.
            messageEditor.SetBinding(Editor.AutoSizeProperty, new Binding("IsMaxHeightReached",
                converter: (IValueConverter)FindComposerResource("BoolToAutoSizeConverter")));
            messageEditor.SetBinding(VisualElement.MaximumHeightRequestProperty, "MaximumEditorSize");

            // When the bound IsEditingMode matches the trigger value, FocusTriggerAction runs as
            // an enter action with Focused set, which moves keyboard focus into the editor so the
            // user can start editing straight away. It fires on entering that state, not
            // repeatedly while the state holds.
            var editingTrigger = new DataTrigger(typeof(Editor))
            {
                Binding = new Binding("IsEditingMode"),
                Value = "True"
            };
            editingTrigger.EnterActions.Add(new FocusTriggerAction { Focused = true });
            messageEditor.Triggers.Add(editingTrigger);
            composerGrid.Children.Add(messageEditor);

            // Attachment buttons
            var attachmentStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(attachmentStack, 0);
            Grid.SetRow(attachmentStack, 2);
            // Each button binds its own command and gets its icon from a content factory. The
            // order of these calls is the left-to-right order on screen.
            attachmentStack.Children.Add(CreateAttachmentButton("TakePhotoCommand", CreateTakePhotoButtonContent));
            attachmentStack.Children.Add(CreateAttachmentButton("SendPhotoCommand", CreateSendPhotoButtonContent));
            attachmentStack.Children.Add(CreateAttachmentButton("SendVideoCommand", CreateSendVideoButtonContent));
            attachmentStack.Children.Add(CreateAttachmentButton("SendFileCommand", CreateSendFileButtonContent));
            composerGrid.Children.Add(attachmentStack);

            // Send button
            var sendGrid = new Grid();
            Grid.SetColumn(sendGrid, 1);
            Grid.SetRow(sendGrid, 1);
            Grid.SetRowSpan(sendGrid, 2);
            // The send area is enabled from NewText through AvailabilityToBool, so its state
            // follows the draft as it is typed.
            sendGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("NewText",
                converter: (IValueConverter)FindComposerResource("AvailabilityToBool")));
            var sendTap = new TapGestureRecognizer();
            sendTap.SetBinding(TapGestureRecognizer.CommandProperty, "SendMessageCommand");
            sendGrid.GestureRecognizers.Add(sendTap);
            // A 72x72 image with an 8-unit negative margin on every side lays out as 72 - 2*8 = 56
            // units but still draws at 72, so it spills past the cell edges.
            sendGrid.Children.Add(new Image
            {
                Source = ImageSource.FromFile("send_icon"),
                HeightRequest = 72,
                WidthRequest = 72,
                Margin = new Thickness(-8)
            });
            composerGrid.Children.Add(sendGrid);

            return composerGrid;
        }

        /// <summary>
        /// Builds one transparent 36x36 SfButton. Its command comes from the given binding path,
        /// and its content is a DataTemplate that wraps loadContent, so the template creates the
        /// icon view by calling the factory. The method is static because it reads no page state,
        /// while the factories passed in are instance methods that can reach the page's resources.
        /// </summary>
        private static SfButton CreateAttachmentButton(string commandPath, Func<object> loadContent)
        {
            var button = new SfButton
            {
                Background = Brush.Transparent,
                Padding = new Thickness(6),
                WidthRequest = 36,
                HeightRequest = 36
            };
            button.SetBinding(SfButton.CommandProperty, commandPath);
            button.SetValue(SfButton.ContentProperty, new DataTemplate(loadContent));
            return button;
        }

        /// <summary>
        /// The glyph buttons differ only in code point and font size: the file icon uses 19 and the
        /// others use 21.
        /// </summary>
        private View CreateTakePhotoButtonContent() => CreateAttachmentIcon("\uF030", 21);

        /// <summary>
        /// Unlike the other three, this content is created from the template that
        /// CreateImagesIconTemplate returns. The cast requires that template to produce a View.
        /// </summary>
        private View CreateSendPhotoButtonContent() => (View)CreateImagesIconTemplate().CreateContent();

        private View CreateSendVideoButtonContent() => CreateAttachmentIcon("\uF03D", 21);

        private View CreateSendFileButtonContent() => CreateAttachmentIcon("\uF15B", 19);

        /// <summary>
        /// One attachment icon: a FontAwesome glyph in the neutral colour, centred in its button.
        /// </summary>
        private Label CreateAttachmentIcon(string glyph, double fontSize)
        {
            // The cast to Color requires the Neutral400Color resource to actually be a Color,
            // unlike the SetValue calls above, which accept any object.
            return new Label
            {
                LineHeight = 1.5,
                TextColor = (Color)FindComposerResource("Neutral400Color"),
                FontSize = fontSize,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = "FASolidFontFamily",
                Text = glyph
            };
        }

        /// <summary>
        /// Looks up a key in the page's own Resources first and falls back to the application-wide
        /// dictionary, so a page entry overrides an app entry with the same key.
        /// </summary>
        private object FindComposerResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;

            // The application dictionary's indexer is the last resort, and a key found in neither
            // dictionary makes it throw KeyNotFoundException.
            return Application.Current.Resources[key];
        }
    }
}

/*
 * Code-behind for a chat message list. The constructor wires list events, and the view model's
 * callbacks are attached when the binding context changes and when the page appears. A drag marks
 * that the user has scrolled. After that, the header row becoming visible loads older messages and
 * keeps the view on the message that was first before the load. A long press builds a popup in
 * code, with reaction buttons and actions chosen by message type, sender and id, and places it so
 * it stays inside the list. Taps, scrolls and the view model's selection callback close it. Editor
 * handlers compare height with maximum height and track text-length changes to set
 * IsMaxHeightReached.
 */
using SchoolApp.Base.Helpers;
using CommunityToolkit.Maui.Media;
using MediaManager;
using SchoolApp.Models;
using SchoolApp.ViewModels.Chat;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;
using Syncfusion.Maui.Popup;
using Color = Microsoft.Maui.Graphics.Color;

namespace SchoolApp.Pages.Chat;

public partial class ChatPage : global::SchoolApp.Base.Page.BasePage
{

    /// <summary>
    /// Character-count threshold used by Editor_TextChanged. Once the text reaches it,
    /// IsMaxHeightReached stays true unless the latest change added more than this many characters
    /// in one step.
    /// </summary>
    private int maximumAutoMessageSize = 720;
    /// <summary>
    /// Set to true by the first drag and never cleared in this class. It keeps the header showing
    /// at first layout from loading older messages before the user has scrolled.
    /// </summary>
    public bool isScrolled;
    /// <summary>
    /// Found in ListView_Loaded. It stays null when the list has no header row, and then no
    /// top-loading is wired.
    /// </summary>
    private ListViewHeaderItem headerItem;
    private VisualContainer visualContainer;
    /// <summary>
    /// Guards LoadMoreOnTop so a second header visibility change during a fetch cannot start an
    /// overlapping load.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Holds the most recent popup. Each long press replaces it, and ClosePopup and reaction
    /// completion dismiss it.
    /// </summary>
    SfPopup popupLayout;
    ChatItem popupItem;

    /// <summary>
    /// The popup is emojiSize × emojiCount wide: 42.5 × 5 = 212.5 units, whatever buttons it holds.
    /// </summary>
    const double emojiSize = 42.5;
    const int emojiCount = 5;

    /// <summary>
    /// Null until the first focus or text change. previousMessageSize keeps the length from the
    /// last TextChanged, so currentMessageSize becomes the change in length.
    /// </summary>
    double? editorHeight = null;
    double? maxEditorHeight = null;
    int totalMessageSize = 0;
    int currentMessageSize = 0;
    int previousMessageSize = 0;

    public ChatPage()
    {
        InitializeComponent();
        listView.FooterTemplate = new DataTemplate(CreateMessageInputView);

        listView.Loaded += ListView_Loaded;
        listView.ScrollStateChanged += ListView_ScrollStateChanged;
        listView.ItemLongPress += ListView_ItemHolding;
        listView.ItemTapped += ListView_ItemTapped;

        // The base page reports content height changes through this callback, and the list takes
        // the new height directly.
        BaseContentHeightChanged = (height) =>
        {
            listView.HeightRequest = height;
        };

        // Fetched once here so ListView_Loaded can search its children for the header row.
        visualContainer = SfListViewHelper.GetVisualContainer(listView);

        // ScrollToMessageAction belongs to whichever view model is bound, so it is reassigned
        // whenever the context changes.
        BindingContextChanged += OnBindingContextChanged;
    }

    private void OnBindingContextChanged(object sender, EventArgs e)
    {
        if (BindingContext is ChatViewModel viewModel)
        {
            // Centers the target message, then highlights it for two seconds. The await holds only
            // this lambda, not the UI thread.
            viewModel.ScrollToMessageAction = async message =>
            {
                listView.ScrollTo(message, ScrollToPosition.Center);
                message.IsHighlighted = true;
                await Task.Delay(2000);
                message.IsHighlighted = false;
            };
        }
    }

    protected override void OnAppearing()
    {
        if (BindingContext is ChatViewModel viewModel)
        {
            // Reassigned on every appearance, so the view model's callbacks target this page again
            // after it returns to view.
            viewModel.OnItemsRefreshed = OnItemsRefreshed;
            viewModel.OnPopupItemSelected = OnPopupItemSelected;
        }

        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    /// <summary>
    /// Finds the list's header row once the list is built and watches it, so reaching the top loads
    /// older messages.
    /// </summary>
    private void ListView_Loaded(object sender, ListViewLoadedEventArgs e)
    {
        // Matches the exact runtime type. FirstOrDefault plus the as-cast yields null when no
        // header row exists.
        headerItem = visualContainer.Children.FirstOrDefault(obj => obj.GetType() == typeof(ListViewHeaderItem)) as ListViewHeaderItem;
        if (headerItem != null)
        {
            headerItem.PropertyChanged += HeaderItem_PropertyChanged;
        }
    }

    /// <summary>
    /// Runs after a full refresh: brings the newest message, the last row, into view.
    /// </summary>
    private void OnItemsRefreshed() => listView.ScrollToLastItem();

    /// <summary>
    /// Async void event handler. LoadMoreOnTop catches its own exceptions, so none escape here.
    /// </summary>
    private async void HeaderItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(headerItem.IsVisible))
        {
            if (BindingContext is ChatViewModel viewModel)
            {
                // All four conditions must hold: header visible, user has dragged, no load
                // running, and the view model reports more messages.
                if (headerItem.IsVisible && isScrolled && !isLoading && viewModel.HasMoreMessages)
                {
                    // Skips loading within one second of the last refresh, so a header that shows
                    // while the list is still settling does not fetch. For example, 0.6 seconds
                    // after a refresh nothing loads.
                    var timeDifference = DateTime.Now - viewModel.ItemRefreshedTime;
                    if (timeDifference.TotalSeconds >= 1)
                    {
                        await LoadMoreOnTop();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Remembers the first displayed item, fetches older items inside a BeginInit/EndInit batch,
    /// then scrolls back to that item's new row so the view does not jump to the top.
    /// </summary>
    private async Task LoadMoreOnTop()
    {
        try
        {
            isLoading = true;

            if (BindingContext is ChatViewModel viewModel)
            {
                // On an empty list there is no anchor, so the re-scroll after the fetch is
                // skipped.
                var firstItem = listView.DataSource.DisplayItems.Any() ? listView.DataSource.DisplayItems[0] : null;

                viewModel.IndicatorIsVisible = true;

                // Updates are batched while items are inserted. EndInit sits in finally so a
                // failed fetch still ends the batch.
                listView.DataSource.BeginInit();
                try
                {
                    await viewModel.GetModeItems();
                }
                finally
                {
                    listView.DataSource.EndInit();
                }

                if (firstItem != null)
                {
                    int pos = listView.DataSource.DisplayItems.IndexOf(firstItem);
                    // A non-sticky header takes row 0, so an item's row index is its display index
                    // plus one. For example, after 20 older messages are prepended the old first
                    // item is at index 20, and the list scrolls to row 21.
                    int pad = (listView.HeaderTemplate == null || listView.IsStickyHeader) ? 0 : 1;

                    listView.ItemsLayout.ScrollToRowIndex(pos + pad, true);
                }

                viewModel.IndicatorIsVisible = false;
            }

            // isLoading is reset here on success and in the catch block on failure.
            isLoading = false;
        }
        catch (Exception ex)
        {
            // Failures are reported to Sentry. The indicator and isLoading are then reset so a
            // later header visibility change can retry.
            Sentry.SentrySdk.CaptureException(ex);

            if (BindingContext is ChatViewModel viewModel)
            {
                viewModel.IndicatorIsVisible = false;
            }

            isLoading = false;
        }
    }

    /// <summary>
    /// Acts only on record rows with a ChatViewModel context, and marks those presses handled.
    /// Header or footer rows, or another context, leave Handled false.
    /// </summary>
    private void ListView_ItemHolding(object sender, ItemLongPressEventArgs e)
    {
        if (e.ItemType == Syncfusion.Maui.ListView.ItemType.Record)
        {
            if (BindingContext is ChatViewModel viewModel)
            {
                popupItem = e.DataItem as ChatItem;
                if (popupItem != null)
                {
                    var mainStack = new StackLayout { BackgroundColor = Microsoft.Maui.Graphics.Colors.White };

                    // The reaction strip and its divider line are added only when the message
                    // already has reactions.
                    if (popupItem.AllReactions?.Any() == true)
                    {
                        var reactionsStack = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.Center,
                            Margin = new Thickness(0, 10, 0, 10)
                        };

                        var scrollView = new ScrollView
                        {
                            Orientation = ScrollOrientation.Horizontal,
                            Content = reactionsStack,
                            HorizontalOptions = LayoutOptions.Center,
                            HorizontalScrollBarVisibility = ScrollBarVisibility.Never
                        };

                        foreach (var reaction in popupItem.AllReactions)
                        {
                            // Copies an existing reaction and tags it with this message's id. It
                            // is passed to ReactToMessageCommand, and its OnCompleted callback
                            // dismisses the popup.
                            var existingReaction = new ChatReaction
                            {
                                MessageID = popupItem.Id,
                                ReactionID = reaction.ReactionID,
                                Name = reaction.Name,
                                Count = reaction.Count,
                                UserList = reaction.UserList,
                                OnCompleted = () =>
                                {
                                    popupLayout?.Dismiss();
                                }
                            };

                            var grid = new Microsoft.Maui.Controls.Grid
                            {
                                ColumnDefinitions = new ColumnDefinitionCollection
                                {
                                    new ColumnDefinition { Width = GridLength.Auto }
                                },
                                ColumnSpacing = 4
                            };

                            Microsoft.Maui.Controls.Label reactionNameLabel = new Microsoft.Maui.Controls.Label
                            {
                                Text = reaction.Name,
                                FontSize = 20
                            };
                            grid.Children.Add(reactionNameLabel);
                            Microsoft.Maui.Controls.Grid.SetColumn(reactionNameLabel, 0);

                            var reactionButton = new Microsoft.Maui.Controls.Border
                            {
                                BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 10 },
                                Padding = new Microsoft.Maui.Thickness(8, 4),
                                Content = grid,
                                GestureRecognizers = {
                                    new TapGestureRecognizer {
                                        Command = viewModel.ReactToMessageCommand,
                                        CommandParameter = existingReaction
                                    }
                                }
                            };

                            reactionsStack.Children.Add(reactionButton);
                        }
                        mainStack.Children.Add(scrollView);
                        mainStack.Children.Add(new BoxView
                        {
                            HeightRequest = 1,
                            BackgroundColor = Microsoft.Maui.Graphics.Colors.LightGray,
                            HorizontalOptions = LayoutOptions.Fill,
                            Margin = new Thickness(5, 0, 5, 0)
                        });
                    }

                    // Reply is always offered. The icon strings are glyphs rendered in the
                    // FASolidFontFamily font set in CreatePopupButton.
                    var replyButton = CreatePopupButton(Resx.ResourceStrings.Reply, "\uF3E5", viewModel.ReplyMessageCommand, popupItem);
                    mainStack.Children.Add(replyButton);

                    if (popupItem.MessageType == Shared.Models.MessageType.Image || popupItem.MessageType == Shared.Models.MessageType.Media)
                    {
                        var viewButton = CreatePopupButton(Resx.ResourceStrings.View, "\uF06E", viewModel.ViewMessageCommand, popupItem);
                        mainStack.Children.Add(viewButton);
                    }

                    // Edit is offered for the user's own messages, or for any message when owners
                    // may edit all and the user owns the chat. It also needs a positive id and a
                    // plain text message.
                    if (!popupItem.IsReceived || (viewModel.AllowChatOwnersEditAllMessages && viewModel.IsChatOwner))
                    {
                        if (popupItem.Id > 0 && popupItem.MessageType == Shared.Models.MessageType.Message)
                        {
                            var editButton = CreatePopupButton(Resx.ResourceStrings.Edit, "\uF044", viewModel.EditMessageCommand, popupItem);
                            mainStack.Children.Add(editButton);
                        }
                    }

                    if (popupItem.MessageType == Shared.Models.MessageType.Message)
                    {
                        var copyButton = CreatePopupButton(Resx.ResourceStrings.Copy, "\uF0C5", viewModel.CopyMessageCommand, popupItem);
                        mainStack.Children.Add(copyButton);
                    }

                    if (popupItem.MessageType == Shared.Models.MessageType.File)
                    {
                        var openButton = CreatePopupButton(Resx.ResourceStrings.Open, "\uF2B6", viewModel.ViewMessageCommand, popupItem);
                        mainStack.Children.Add(openButton);
                    }

                    // Info needs the user's own message with a positive id. Unlike edit and
                    // delete, chat ownership does not widen this.
                    if (!popupItem.IsReceived && popupItem.Id > 0)
                    {
                        var infoButton = CreatePopupButton(Resx.ResourceStrings.Information, "\uF129", viewModel.InfoMessageCommand, popupItem);
                        mainStack.Children.Add(infoButton);
                    }

                    // Delete uses the same sender and ownership rule as edit, but also covers
                    // image, media and file messages.
                    if (!popupItem.IsReceived || (viewModel.AllowChatOwnersEditAllMessages && viewModel.IsChatOwner))
                    {
                        if (popupItem.Id > 0 &&
                            (popupItem.MessageType == Shared.Models.MessageType.Message ||
                            popupItem.MessageType == Shared.Models.MessageType.Image ||
                            popupItem.MessageType == Shared.Models.MessageType.Media ||
                            popupItem.MessageType == Shared.Models.MessageType.File))
                        {
                            var deleteButton = CreatePopupButton(Resx.ResourceStrings.Delete, "\uF1F8", viewModel.DeleteMessageCommand, popupItem);
                            mainStack.Children.Add(deleteButton);
                        }
                    }

                    if (popupItem.MessageType == Shared.Models.MessageType.Image ||
                        popupItem.MessageType == Shared.Models.MessageType.Media ||
                        popupItem.MessageType == Shared.Models.MessageType.File)
                    {
                        var shareButton = CreatePopupButton(Resx.ResourceStrings.Share, "\uF064", viewModel.ShareMessageCommand, popupItem);
                        mainStack.Children.Add(shareButton);
                    }

                    viewModel.IsPopupVisible = true;

                    popupLayout = new SfPopup();
                    popupLayout.Closing += PopupLayout_Closing;
                    // The template returns the same mainStack instance built above rather than a
                    // new layout.
                    popupLayout.ContentTemplate = new DataTemplate(() => mainStack);
                    popupLayout.ShowHeader = false;
                    popupLayout.ShowFooter = false;
                    // Each child, including the reaction strip and divider, is counted as 50
                    // units, minus 40. For example, an own text message with id > 0 and reactions
                    // has 7 children: 7 × 50 − 40 = 310.
                    popupLayout.HeightRequest = (mainStack.Children.Count * 50) - 40;
                    popupLayout.WidthRequest = emojiSize * emojiCount;
                    popupLayout.Padding = 0;
                    popupLayout.PopupStyle.CornerRadius = 10;

                    // Flips the popup left if it would pass the right edge, up if it would pass
                    // the bottom, or both. For example, with a 400 × 700 list, a press at (300,
                    // 600) and a 212.5 × 310 popup, it shows at (87.5, 290).
                    if (e.Position.Y + popupLayout.HeightRequest <= listView.Height && e.Position.X + popupLayout.WidthRequest > listView.Width)
                    {
                        popupLayout.Show(e.Position.X - popupLayout.WidthRequest, e.Position.Y);
                    }
                    else if (e.Position.Y + popupLayout.HeightRequest > listView.Height && e.Position.X + popupLayout.WidthRequest < listView.Width)
                    {
                        popupLayout.Show(e.Position.X, e.Position.Y - popupLayout.HeightRequest);
                    }
                    else if (e.Position.Y + popupLayout.HeightRequest > listView.Height && e.Position.X + popupLayout.WidthRequest > listView.Width)
                    {
                        popupLayout.Show(e.Position.X - popupLayout.WidthRequest, e.Position.Y - popupLayout.HeightRequest);
                    }
                    else
                    {
                        popupLayout.Show(e.Position.X, e.Position.Y);
                    }
                }

                // Marking the press handled keeps the list from applying its own long-press
                // behavior.
                e.Handled = true;
                return;
            }
        }

        e.Handled = false;
    }

    /// <summary>
    /// Buttons are 50 units high, matching the popup height formula. Text sits in a star column and
    /// the icon in an auto column on the right. Both labels read Neutral900Color from the
    /// application resources, so that key must be defined.
    /// </summary>
    private SfButton CreatePopupButton(string text, string icon, System.Windows.Input.ICommand command, object commandParameter)
    {
        var button = new SfButton
        {
            HeightRequest = 50,
            Background = Microsoft.Maui.Graphics.Colors.White,
            Margin = new Thickness(5, 0, 0, 0),
            Command = command,
            CommandParameter = commandParameter,
            Content = new DataTemplate(() =>
            {
                var textLabel = new Microsoft.Maui.Controls.Label
                {
                    Text = text,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    FontFamily = SchoolApp.Base.Helpers.ResourceExtensions.MediumFontFamily(Microsoft.Maui.Controls.Application.Current.Resources),
                    FontSize = 14,
                    TextColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["Neutral900Color"]
                };

                var iconLabel = new Microsoft.Maui.Controls.Label
                {
                    Text = icon,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    FontFamily = "FASolidFontFamily",
                    FontSize = 16,
                    TextColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["Neutral900Color"]
                };

                var grid = new Microsoft.Maui.Controls.Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }},
                    VerticalOptions = LayoutOptions.Fill,
                    Padding = new Thickness(10, 0, 10, 0),
                    Children = { textLabel, iconLabel }
                };

                Microsoft.Maui.Controls.Grid.SetColumn(textLabel, 0);
                Microsoft.Maui.Controls.Grid.SetColumn(iconLabel, 1);

                return grid;
            })
        };

        return button;
    }

    /// <summary>
    /// Runs however the popup closes, including outside taps, so the view model's visibility flag
    /// stays in step.
    /// </summary>
    private void PopupLayout_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (BindingContext is ChatViewModel viewModel)
        {
            viewModel.IsPopupVisible = false;
        }
    }

    private void ListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        ClosePopup();
    }

    /// <summary>
    /// Any scroll state change closes the popup. Only Dragging counts as a user scroll for
    /// top-loading.
    /// </summary>
    private void ListView_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
    {
        ClosePopup();
        if (e.ScrollState == ScrollState.Dragging)
        {
            isScrolled = true;
        }
    }

    /// <summary>
    /// Registered as the view model's OnPopupItemSelected in OnAppearing, so choosing an action
    /// closes the popup.
    /// </summary>
    private void OnPopupItemSelected()
    {
        ClosePopup();
    }

    /// <summary>
    /// Does nothing unless a ChatViewModel is bound. Otherwise it dismisses the current popup, if
    /// any, and clears the flag.
    /// </summary>
    private void ClosePopup()
    {
        if (BindingContext is ChatViewModel viewModel)
        {
            popupLayout?.Dismiss();
            viewModel.IsPopupVisible = false;
        }
    }

    /// <summary>
    /// Runs only in editing mode. If the current height exceeds the maximum (for example, height
    /// 120 with maximum 100), the max-height flag is set.
    /// </summary>
    private void Editor_Focused(object sender, FocusEventArgs e)
    {
        if (sender is Editor editor && BindingContext is ChatViewModel viewModel && viewModel.IsEditingMode)
        {
            editorHeight = editor.Height;
            maxEditorHeight = editor.MaximumHeightRequest;

            if (maxEditorHeight >= editorHeight)
            {
                viewModel.IsMaxHeightReached = false;
            }
            else
            {
                viewModel.IsMaxHeightReached = true;
            }
        }
    }

    private void Editor_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (sender is Editor editor && BindingContext is ChatViewModel viewModel)
        {
            editorHeight = editor.Height;
            maxEditorHeight = editor.MaximumHeightRequest;
            // Null text counts as length 0.
            totalMessageSize = editor.Text == null ? 0 : editor.Text.Length;
            // Positive for additions, negative for deletions. For example, pasting 800 characters
            // into an empty editor gives 800, which exceeds the threshold and keeps the flag
            // false. Typing one more character then gives 1 with a total of 801, which sets the
            // flag true.
            currentMessageSize = totalMessageSize - previousMessageSize;

            if (maxEditorHeight >= editorHeight)
            {
                if (currentMessageSize > maximumAutoMessageSize || totalMessageSize < maximumAutoMessageSize)
                {
                    viewModel.IsMaxHeightReached = false;
                }
                else
                {
                    viewModel.IsMaxHeightReached = true;
                }
            }
            else
            {
                // An editor already taller than its maximum always sets the flag, regardless of
                // text length.
                viewModel.IsMaxHeightReached = true;
            }

            // Stored so the next change is measured against this length.
            previousMessageSize = totalMessageSize;
        }
    }
}

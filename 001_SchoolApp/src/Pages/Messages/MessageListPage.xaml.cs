/*
 * Code-behind for a chat-style message list that wires an SfListView to a MessageListViewModel.
 * The constructor hooks list events. Binding-context changes and OnAppearing hand the view model
 * callbacks for scrolling to a message, reacting to refreshes and closing the popup. When the
 * list's header row becomes visible, older messages are fetched and inserted at the top while the
 * previously first row keeps its place on screen. A long press builds an SfPopup with a reaction
 * strip and action buttons chosen by message type and ownership; a tap, a scroll or a view-model
 * selection closes it. Editor handlers track text length and height to drive the view model's
 * IsMaxHeightReached flag.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels.Messages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Shapes;
using Sentry;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.TabView;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.Rotator;
using Application = Microsoft.Maui.Controls.Application;
using Thickness = Microsoft.Maui.Thickness;
using ZXing;
using ScrollOrientation = Microsoft.Maui.ScrollOrientation;
using VisualElement = Microsoft.Maui.Controls.VisualElement;
using MessageListViewModel = SchoolApp.ViewModels.Messages.MessageListViewModel;


namespace SchoolApp.Pages.Messages
{
    public partial class MessageListPage : BasePage
    {
        private SfListView listView;
        public bool isLoaded;
        /// <summary>
        /// Header row found among the visual container's children once the list has loaded; its
        /// visibility changes trigger loading older messages.
        /// </summary>
        private ListViewHeaderItem headerItem;
        private VisualContainer visualContainer;
        /// <summary>
        /// Guard that keeps the header handler from starting a second load while one is still
        /// running.
        /// </summary>
        private bool isMoreLoading;
        private SfPopup popupLayout;
        /// <summary>
        /// Message the current long-press popup was built for.
        /// </summary>
        private MessageListItem popupItem;
        /// <summary>
        /// Together with emojiCount this fixes the popup width: 42.5 * 5 = 212.5.
        /// </summary>
        const double emojiSize = 42.5;
        const int emojiCount = 5;
        double? editorHeight;
        double? maxEditorHeight;
        /// <summary>
        /// Character threshold used by Editor_TextChanged to decide whether a long text should stop
        /// the editor from growing.
        /// </summary>
        int maximumAutoMessageSize = 720;
        int totalMessageSize = 0;
        int currentMessageSize;
        /// <summary>
        /// Text length seen at the previous TextChanged event, kept so the next event can compute
        /// how many characters were added in one step.
        /// </summary>
        int previousMessageSize;

        public MessageListPage()
        {
            InitializeComponent();

            // All list handlers are attached after InitializeComponent, because listView is only
            // used from that point on.
            this.listView.Loaded += ListView_Loaded;
            this.listView.ScrollStateChanged += ListView_ScrollStateChanged;
            this.listView.ItemLongPress += this.ListView_ItemHolding;
            this.listView.ItemTapped += ListView_ItemTapped;
            // Keeps the list exactly as tall as the content area the base page reports.
            this.BaseContentHeightChanged = (height) =>
            {
                this.listView.HeightRequest = height;
            };
            // The visual container is captured once here; ListView_Loaded searches its children
            // for the header row.
            this.visualContainer = this.listView.GetVisualContainer();
            this.BindingContextChanged += OnBindingContextChanged;
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            if (this.BindingContext is MessageListViewModel viewModel)
            {
                // Scrolls the target message to the centre without animation, then highlights it
                // for two seconds. If the same message is targeted again within that window, the
                // first call's delay still ends and clears the highlight early.
                viewModel.ScrollToMessageAction = async (MessageListItem message) =>
                {
                    this.listView.ScrollTo(message, ScrollToPosition.Center, false);
                    message.IsHighlighted = true;
                    await Task.Delay(2000);
                    message.IsHighlighted = false;
                };
            }
        }

        protected override void OnAppearing()
        {
            if (this.BindingContext is MessageListViewModel viewModel)
            {
                // Plain assignment, so each appearance replaces any callbacks set before instead
                // of adding more.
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
        /// Runs after a full refresh or an edit: brings the newest message, the last row, into view.
        /// </summary>
        private void OnItemsRefreshed() => listView.ScrollToLastItem();

        private void ListView_Loaded(object sender, ListViewLoadedEventArgs e)
        {
            // Exact type comparison, so only a child whose runtime type is ListViewHeaderItem
            // itself matches. When none is found, no handler is attached and scrolling to the top
            // never loads more.
            headerItem = visualContainer.Children.FirstOrDefault(
                    obj => obj.GetType() == typeof(ListViewHeaderItem))
                as ListViewHeaderItem;

            if (headerItem != null)
            {
                this.headerItem.PropertyChanged += HeaderItem_PropertyChanged;
            }
        }

        /// <summary>
        /// The header turning visible is taken as the user reaching the top of the list. The method
        /// is async void, but LoadMoreOnTop catches its own exceptions.
        /// </summary>
        private async void HeaderItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                if(this.BindingContext is MessageListViewModel viewModel)
                {
                    // Loads only when no load is running, the view model has finished a refresh
                    // and it reports that more messages exist.
                    if (headerItem.IsVisible && !this.isMoreLoading && viewModel.IsRefreshed && viewModel.HasMoreMessages)
                    {
                        // To restrict too many more load
                        if((DateTime.Now-viewModel.ItemRefreshedTime).TotalSeconds >= 1)
                        {
                            await LoadMoreOnTop();
                        }
                    }
                }                
            }
        }

        private async Task LoadMoreOnTop()
        {
            try
            {
                this.isMoreLoading = true;
                if (this.BindingContext is MessageListViewModel viewModel)
                {
                    // Remembers the row currently at the top so it can be scrolled back into the
                    // same place after older messages are inserted above it.
                    var firstItem = listView.DataSource.DisplayItems.Any() ?
                                    listView.DataSource.DisplayItems[0] :
                                    null;

                    viewModel.IndicatorIsVisible = true;

                    // BeginInit/EndInit batch the data-source changes made by the fetch. The
                    // finally block makes sure EndInit runs even if the fetch throws, so the list
                    // is never left suspended.
                    this.listView.DataSource.BeginInit();
                    try
                    {
                        await viewModel.GetModeItems();
                    }
                    finally
                    {
                        this.listView.DataSource.EndInit();
                    }

                    if (firstItem != null)
                    {
                        // Example: if 20 older messages were inserted, the remembered item is now
                        // at index 20. With a non-sticky header template the header takes row 0,
                        // so the list scrolls to row 21. With no header template or a sticky
                        // header, it scrolls to row 20.
                        int rowIndex = this.listView.DataSource.DisplayItems.IndexOf(firstItem);
                        int headerOffset = this.listView.HeaderTemplate == null || this.listView.IsStickyHeader ? 0 : 1;
                        int scrollToRowIndex = rowIndex + headerOffset;

                        this.listView.ItemsLayout.ScrollToRowIndex(scrollToRowIndex, true);
                    }

                    // Skipped when an exception is thrown; the catch block hides the indicator in
                    // that case.
                    viewModel.IndicatorIsVisible = false;
                }
                // Cleared here on the success path. When an exception goes to Sentry, the catch
                // clears it instead.
                this.isMoreLoading = false;
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                if (this.BindingContext is MessageListViewModel failedViewModel)
                {
                    failedViewModel.IndicatorIsVisible = false;
                }
                this.isMoreLoading = false;
            }
        }

        /// <summary>
        /// Builds and shows the context popup for a long-pressed record row. Header, footer and
        /// other row types fall through and are marked unhandled.
        /// </summary>
        private void ListView_ItemHolding(object sender, ItemLongPressEventArgs e)
        {
            if (e.ItemType == ItemType.Record)
            {
                if (this.BindingContext is MessageListViewModel viewModel && this.BindingContext != null)
                {
                    // Stored in a field so the popup's item outlives this handler. If the row's
                    // data is not a MessageListItem, no popup appears, but the event is still
                    // marked handled below.
                    popupItem = e.DataItem as MessageListItem;
                    if (popupItem != null)
                    {
                        var mainStack = new StackLayout
                        {
                            BackgroundColor = Colors.White
                        };

                        // The reaction strip, with its separator line, is added only when the
                        // message has at least one reaction.
                        if (popupItem.AllReactions?.Any() == true)
                        {
                            var reactStack = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.Center,
                                Margin = new Thickness(0, 10, 0, 10),
                            };

                            // Horizontal scrolling lets more reactions fit than the fixed
                            // 212.5-wide popup can show at once.
                            var reactScroll = new ScrollView
                            {
                                Orientation = ScrollOrientation.Horizontal,
                                Content = reactStack,
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                            };

                            foreach (var reaction in popupItem.AllReactions)
                            {
                                // Each reaction gets its own command parameter carrying the
                                // message id and reaction data. OnCompleted lets the view model
                                // dismiss the popup once the reaction command finishes.
                                var reactionItem = new MessageReaction
                                {
                                    MessageID = popupItem.Id,
                                    ReactionID = reaction.ReactionID,
                                    Name = reaction.Name,
                                    Count = reaction.Count,
                                    UserList = reaction.UserList,
                                    OnCompleted = () =>
                                    {
                                        this.popupLayout?.Dismiss();
                                    }
                                };

                                var layout = new Grid
                                {
                                    ColumnDefinitions = new ColumnDefinitionCollection
                                    {
                                        new ColumnDefinition { Width = GridLength.Auto },
                                    },
                                    ColumnSpacing = 4
                                };

                                var label = new Label
                                {
                                    Text = reaction.Name,
                                    FontSize = 20,
                                };

                                layout.Children.Add(label);
                                Grid.SetColumn(label, 0);

                                var border = new Border
                                {
                                    BackgroundColor = Colors.Transparent,
                                    StrokeShape=new RoundRectangle
                                    {
                                        CornerRadius= 10
                                    },
                                    Padding = new Thickness(8, 4),
                                    Content = layout,
                                    GestureRecognizers =
                                    {
                                        new TapGestureRecognizer
                                        {
                                            // Tapping the reaction's border, not only its label,
                                            // runs the react command for that reaction.
                                            Command =viewModel.ReactToMessageCommand,
                                            CommandParameter=reactionItem
                                        }
                                    }
                                };
                                reactStack.Children.Add(border);
                            }
                            mainStack.Children.Add(reactScroll);
                            mainStack.Children.Add(new BoxView
                            {
                                HeightRequest = 1,
                                BackgroundColor = Colors.LightGray,
                                HorizontalOptions = LayoutOptions.Fill,
                                Margin = new Thickness(5, 0, 5, 0)
                            });
                        }

                        // Reply is offered for every message; the other buttons below depend on
                        // message type and on whether the message was sent by this user.
                        var replyBtn = this.CreatePopupButton(ResourceStrings.Reply,
                                                             "\uF3E5",
                                                                viewModel.ReplyMessageCommand,
                                                                popupItem);
                        mainStack.Children.Add(replyBtn);

                        if (popupItem.MessageType == Shared.Models.MessageType.Audio ||
                            popupItem.MessageType == Shared.Models.MessageType.Video
                        )
                        {
                            var viewBtn = this.CreatePopupButton(ResourceStrings.View,
                                                             "\uF06E",
                                                                viewModel.ViewMessageCommand,
                                                                popupItem);
                            mainStack.Children.Add(viewBtn);
                        }

                        // Edit appears only for text messages that were not received and have a
                        // positive Id.
                        if (popupItem.IsReceived == false &&
                                            popupItem.Id > 0 &&
                                            popupItem.MessageType == Shared.Models.MessageType.Text
                        )
                        {
                            var editBtn = this.CreatePopupButton(ResourceStrings.Edit,
                                                                 "\uF044",
                                                                    viewModel.EditMessageCommand,
                                                                    popupItem);
                            mainStack.Children.Add(editBtn);
                        }

                        if (popupItem.MessageType == Shared.Models.MessageType.Text)
                        {
                            var copyBtn = this.CreatePopupButton(ResourceStrings.Copy,
                                                                 "\uF0C5",
                                                                    viewModel.CopyMessageCommand,
                                                                    popupItem);
                            mainStack.Children.Add(copyBtn);
                        }

                        if (popupItem.MessageType == Shared.Models.MessageType.File)
                        {
                            // File messages get an Open button that runs the same
                            // ViewMessageCommand used by View for audio and video.
                            var openBtn = this.CreatePopupButton(ResourceStrings.Open,
                                                                 "\uF2B6",
                                                                    viewModel.ViewMessageCommand,
                                                                    popupItem);
                            mainStack.Children.Add(openBtn);
                        }

                        // Delete needs the same sent-and-positive-Id condition as Edit, but it
                        // also covers audio, video and file messages.
                        if (popupItem.IsReceived == false && popupItem.Id > 0)
                        {
                            if (popupItem.MessageType == Shared.Models.MessageType.Text ||
                                    popupItem.MessageType == Shared.Models.MessageType.Audio ||
                                    popupItem.MessageType == Shared.Models.MessageType.Video ||
                                    popupItem.MessageType == Shared.Models.MessageType.File
                            )
                            {
                                var deleteBtn = this.CreatePopupButton(ResourceStrings.Delete,
                                                                 "\uF1F8",
                                                                    viewModel.DeleteMessageCommand,
                                                                    popupItem);
                                mainStack.Children.Add(deleteBtn);
                            }
                        }

                        if (popupItem.MessageType == Shared.Models.MessageType.Audio ||
                            popupItem.MessageType == Shared.Models.MessageType.Video ||
                            popupItem.MessageType == Shared.Models.MessageType.File
                        )
                        {
                            var shareBtn = this.CreatePopupButton(ResourceStrings.Share,
                                                                 "\uF064",
                                                                    viewModel.ShareMessageCommand,
                                                                    popupItem);
                            mainStack.Children.Add(shareBtn);
                        }

                        // Set before showing; PopupLayout_Closing and ClosePopup reset it, so the
                        // view model can tell whether a popup is open.
                        viewModel.IsPopupVisible = true;
                        this.popupLayout = new SfPopup();
                        this.popupLayout.Closing += this.PopupLayout_Closing;
                        this.popupLayout.ContentTemplate = new DataTemplate(() =>
                        {
                            return mainStack;
                        });
                        this.popupLayout.ShowHeader = false;
                        this.popupLayout.ShowFooter = false;
                        // Each child counts as 50 high. Example: an own text message without
                        // reactions gets Reply, Edit, Copy and Delete, so the height is 4 * 50 -
                        // 40 = 160. A reaction strip adds its scroll view and separator as two
                        // more children.
                        this.popupLayout.HeightRequest = (mainStack.Children.Count * 50) - 40;
                        this.popupLayout.WidthRequest = emojiSize * emojiCount;
                        this.popupLayout.Padding = 0;
                        this.popupLayout.PopupStyle.CornerRadius = 10;

                        // Places the popup at the touch point, flipped left when it would overflow
                        // the list's right edge and flipped up when it would overflow the bottom.
                        // Both flips apply when both edges overflow.
                        if (e.Position.Y + this.popupLayout.HeightRequest <= this.listView.Height &&
                                e.Position.X + this.popupLayout.WidthRequest > this.listView.Width)
                        {
                            this.popupLayout.Show(e.Position.X - this.popupLayout.WidthRequest, e.Position.Y);
                        }
                        else if (e.Position.Y + this.popupLayout.HeightRequest > this.listView.Height &&
                                e.Position.X + this.popupLayout.WidthRequest < this.listView.Width)
                        {
                            this.popupLayout.Show(e.Position.X, e.Position.Y - this.popupLayout.HeightRequest);
                        }
                        else if (e.Position.Y + this.popupLayout.HeightRequest > this.listView.Height &&
                                e.Position.X + this.popupLayout.WidthRequest > this.listView.Width)
                        {
                            this.popupLayout.Show(e.Position.X - this.popupLayout.WidthRequest,
                                                  e.Position.Y - this.popupLayout.HeightRequest);
                        }
                        else
                        {
                            this.popupLayout.Show(e.Position.X, e.Position.Y);
                        }
                    }

                    e.Handled = true;
                    return;
                }
            }

            e.Handled = false;
        }

        /// <summary>
        /// Makes a 50-high white action button whose content template lays out the text on the left
        /// and an icon glyph on the right. The glyph comes from FASolidFontFamily.
        /// </summary>
        private SfButton CreatePopupButton(string text, string icon, ICommand command, object commandParameter)
        {
            var button = new SfButton
            {
                HeightRequest = 50,
                Background = Colors.White,
                Margin = new Thickness(5, 0, 0, 0)
            };

            button.Command = command;
            button.CommandParameter = commandParameter;
            // Content is a template, so the grid is built when the button renders it. The color
            // lookup uses the resource dictionary indexer and needs a "Neutral900Color" entry in
            // the application resources.
            button.Content = new DataTemplate(() =>
            {
                var layout = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    VerticalOptions = LayoutOptions.Fill,
                    Padding=new Thickness(10, 0)
                };

                var label = new Label
                {
                    Text = text,
                    FontFamily = ResourceExtensions.MediumFontFamily(
                                    Application.Current.Resources),
                    FontSize = 14,
                    TextColor = (Color)Application.Current.Resources["Neutral900Color"],
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start
                };
                var imgIcon = new Label
                {
                    Text = icon,
                    FontFamily = "FASolidFontFamily",
                    FontSize = 16,
                    TextColor = (Color)Application.Current.Resources["Neutral900Color"],
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                layout.Children.Add(label);
                layout.Children.Add(imgIcon);
                Grid.SetColumn(label, 0);
                Grid.SetColumn(imgIcon, 1);

                return layout;
            });
            return button;
        }

        /// <summary>
        /// Runs whenever the popup begins closing, including through Dismiss, so the view model's
        /// visibility flag does not stay true.
        /// </summary>
        private void PopupLayout_Closing(object sender, CancelEventArgs e)
        {
            if(this.BindingContext is MessageListViewModel viewModel)
            {
                viewModel.IsPopupVisible = false;
            }
        }

        /// <summary>
        /// Tapping any row closes an open popup.
        /// </summary>
        private void ListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
        {
            ClosePopup();
        }

        /// <summary>
        /// Any change in scroll state closes the popup, because its position is fixed to the point
        /// where the long press happened.
        /// </summary>
        private void ListView_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
            ClosePopup();
        }

        private void OnPopupItemSelected()
        {
            ClosePopup();
        }

        /// <summary>
        /// Dismiss is null-conditional, so this is harmless before any popup has been created.
        /// Nothing happens when the binding context is not a MessageListViewModel.
        /// </summary>
        private void ClosePopup()
        {
            if (this.BindingContext is MessageListViewModel viewModel)
            {
                this.popupLayout?.Dismiss();
                viewModel.IsPopupVisible = false;
            }
        }

        /// <summary>
        /// Only in editing mode: it records the editor's current and maximum height and marks the
        /// maximum reached when the editor is already taller than its limit.
        /// </summary>
        private void Editor_Focused(object sender, FocusEventArgs e)
        {
            if (sender is Editor editor)
            {
                if (this.BindingContext is MessageListViewModel viewModel && viewModel.IsEditingMode)
                {
                    this.editorHeight = editor.Height;
                    this.maxEditorHeight = editor.MaximumHeightRequest;

                    if (this.maxEditorHeight >= this.editorHeight)
                    {
                        viewModel.IsMaxHeightReached = false;
                    }
                    else
                    {
                        viewModel.IsMaxHeightReached = true;
                    }
                }
            }
        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is Editor editor)
            {
                if (this.BindingContext is MessageListViewModel viewModel)
                {
                    this.editorHeight = editor.Height;
                    this.maxEditorHeight = editor.MaximumHeightRequest;
                    // A null Text counts as length 0.
                    this.totalMessageSize = editor.Text == null ? 0 : editor.Text.Length;
                    // Characters added since the previous event. This is negative after a
                    // deletion.
                    this.currentMessageSize = this.totalMessageSize - this.previousMessageSize;

                    if (this.maxEditorHeight >= this.editorHeight)
                    {
                        // Example: previous length 700, a 100-character paste makes the total 800
                        // and the step 100. The step is not above 720 and the total is not below
                        // 720, so the flag becomes true. Pasting 1000 characters into an empty
                        // editor gives a step of 1000, above 720, so the flag stays false.
                        if (this.currentMessageSize > this.maximumAutoMessageSize ||
                            this.totalMessageSize < this.maximumAutoMessageSize)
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
                        // An editor already taller than its maximum height always reports the
                        // maximum as reached, whatever the text length.
                        viewModel.IsMaxHeightReached = true;
                    }
                    // Saved after the checks so the next event measures only its own change.
                    this.previousMessageSize = this.totalMessageSize;
                }
            }
        }
    }
}

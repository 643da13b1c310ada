using CommunityToolkit.Maui.Views;
using SchoolApp.Base.Page;
using SchoolApp.CommunicationToolkit;
using SchoolApp.Helpers;
using SchoolApp.Helpers.Services;
using SchoolApp.Pages.Base;
using SchoolApp.Pages.Chat.Templates;
using SchoolApp.Pages.Chat.ViewModels;
using SchoolApp.Pages.Ekeys.Services.ViewModels;

namespace SchoolApp.Pages.Chat;

public partial class ChatPage : BasePage
{
    #region Properties

    public ChatViewModel ViewModel { get; set; }
    private IDispatcherTimer _timer { get; set; }

    Color _defaultColor { get => (Color)Application.Current.Resources["Neutral400Color"]; }

    #endregion

    #region Constructors

    public ChatPage()
    {
        InitializeComponent();

        ViewModel = new ChatViewModel();
        BindingContext = ViewModel;
    }

    #endregion

    #region Templates

    /// <summary>
    /// Centered solid icon shown inside the chat templates
    /// </summary>
    private DataTemplate CreateIconLabelTemplate()
    {
        // The factory builds a new Label each time the template is used.
        return new DataTemplate(() => new Label
        {
            LineHeight = 1.5,
            TextColor = _defaultColor,
            FontSize = 21,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            FontFamily = "FASolidFontFamily",
            Text = "\uF302"
        });
    }

    #endregion

    #region Events

    private void ChatListView_ItemLongPressed(object sender, Syncfusion.Maui.ListView.ItemLongPressedEventArgs e)
    {
        try
        {
            //Established the line break for the new message
            if (e.ItemData is ChatMessage message)
            {

                // Every message is cleared first, so only one message is selected at a time, and
                // the toggle below always makes the pressed message visible when it belongs to
                // ChatMessages.
                foreach (var chatMessage in ViewModel.ChatMessages)
                    chatMessage.IsVisible = false;

                //Highlight the view
                message.IsVisible = !message.IsVisible;

                var list = ViewModel.ChatMessages.Where(x => x.IsVisible).ToList();

                if (list.IsNotNullOrEmpty() && ViewModel.ChatMessages.Any(x => x.ChatInformation.Equals(message.ChatInformation)))
                {
                    ButtonActionsFrameView.IsVisible = true;
                    MainShadowFrame.Opacity = 0.2;

                    // The pressed message has just become visible, so this passes false while the
                    // action bar is shown.
                    IsViewOperationEnable(!message.IsVisible);
                }
                else
                {
                    IsViewOperationEnable(true);

                    ButtonActionsFrameView.IsVisible = false;
                    MainShadowFrame.Opacity = 1;

                    // The footer is first cleared and then given a new 70-unit transparent spacer,
                    // so the list always receives a changed value and lays out a fresh spacer that
                    // keeps the last message clear of the action area.
                    ChatListView.Footer = string.Empty;
                    ChatListView.Footer = new BoxView() { HeightRequest = 70, WidthRequest = 5, Color = Colors.Transparent };
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so a failed long press leaves the page running.
            NLogger.Error(ex);
        }
    }

    /// <summary>
    /// Listening event when the item is pressed
    /// </summary>
    private void ChatListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        NLogger.Trace("Start ItemTapped-ChatPage.xaml.cs");

        // image
        if (e.ItemData is ChatMessage message && message.FilePath.IsNotNullOrEmpty())
            NavigationMaui.OpenMiniPlayer(message.FilePath);
    }

    private void ChatListView_AnimationStatus(object sender, Syncfusion.Maui.ListView.AnimationStatusEventArgs e)
    {
        if (ChatListView.AutoScroll)
            ChatListView?.ScrollTo(ChatListView.ItemsSource.GetItem(ChatListView.ItemsSource.Count - 1));
    }

    private void Entry_Focused(object sender, FocusEventArgs e)
    {
        // The delay continuation can run off the UI thread, so the scroll to the last message is
        // sent back to the main thread half a second after focus.
        Task.Delay(500).ContinueWith(innerTask =>
        {
            NLogger.FatalAsync($"ChatPage-Responsibility: Entry Issue 2");

            MainThread.InvokeOnMainThreadAsync(() =>
            {
                //For scroll to the last element
                if (ChatListView.ItemsSource.GetItem(ChatListView.ItemsSource.Count - 1) is ChatMessage chatMessage)
                    ChatListView.ScrollTo(chatMessage);
            });
        });
    }

    private void InfoAction_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            //Get objects to work arround
            var chatInfo = ViewModel.ChatMessages.Where(x => x.IsVisible).ToList();

            if (chatInfo != null)
            {
                //Required to insert into Params
                var parameters = new NavigationParameters();
                // Only the first selected message is passed to the edit page and removed from this
                // list.
                parameters.Add("ChatInfo", chatInfo.FirstOrDefault().ChatInformation);
                parameters.Add("RefId", chatInfo.FirstOrDefault().ChatInformation.RefId);

                // PostParameters
                parameters.Add("PostId", ViewModel.PostId);
                parameters.Add("PostUserRefId", ViewModel.PostUserRefId);
                // IsManual is true only when DefaultPrefix equals IKeys.IS_MANUAL.
                parameters.Add("IsManual", ViewModel.DefaultPrefix.Equals(IKeys.IS_MANUAL));

                // Thing to remove from the chatPage
                ViewModel.ChatMessages.Remove(chatInfo.FirstOrDefault());

                //Navigate to next chatPage
                NavigationMaui.NextPage(nameof(EditChatPage), parameters);
            }
        }
        catch (Exception ex)
        {
            NLogger.Error(ex);
        }
    }

    private void DeleteAction_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            NavigationMaui.PushModalAsync(new ConfirmActionPopup(IKeys.ACTION_REMOVE_MESSAGES, IKeys.REMOVE_MESSAGES_TITLE, IKeys.REMOVE_MESSAGES_CONTENT)
            {
                SaveAction = async () =>
                {
                    //Established the line break for the new message
                    var chatInfo = ViewModel.ChatMessages.Where(x => x.IsVisible || x.IsChecked).ToList();

                    if (chatInfo != null)
                    {
                        // Get the next last message just in case the user remove the last one
                        var getLastMessage = chatInfo.OrderByDescending(x => x.ChatTime).FirstOrDefault();

                        // All messages that are visible or checked are deleted in one call, and
                        // the local lists change only when the call reports success.
                        var response = await ViewModel.DeleteChatMessagesAsync(chatInfo.Select(x => x.ChatInformation).ToList());

                        if (response)
                        {
                            if (getLastMessage != null)
                            {
                                // Identify the last message of the chat
                                if (ViewModel.SelectedChatInfo != null)
                                {
                                    // A new timestamp is needed only when the newest deleted
                                    // message matches the preview's last-sent time. With no
                                    // message left, DateTime.Now is used.
                                    var isLastChatMessage = ViewModel.SelectedChatInfo.LastMessageSent == getLastMessage.ChatInformation.DateTime;

                                    // Updates the last message sent instead of verify the this entire chat is removed, better performance
                                    if (isLastChatMessage)
                                    {
                                        // Update the value with the new message
                                        ViewModel.SelectedChatInfo.LastMessageSent = ViewModel.ChatMessages.Except(chatInfo).OrderByDescending(x => x.ChatInformation.DateTime).FirstOrDefault()?.ChatInformation.DateTime ?? DateTime.Now;
                                        await ViewModel.SaveChatInfoAsync();

                                        //Refresh the chatInfo at the statues
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            // This runs on the main thread because it changes
                                            // bound collections and may navigate back once no
                                            // messages remain.
                                            RemovePreviewStatusView(chatInfo);

                                            //Remove chatinfo if doesn't contains any messages
                                            if (ViewModel.ContainsMessages.IsFalse())
                                                await ViewModel.ReturnToPreviousPageAsync();
                                        });
                                        // The message is removed from both lists, so the bulk
                                        // removal below only handles the rest.
                                        ViewModel.ChatMessages.Remove(getLastMessage);
                                        chatInfo.Remove(getLastMessage);
                                    }
                                    else
                                    {
                                        //Refresh the chatInfo at the statues
                                        RemovePreviewStatusView(chatInfo);
                                    }
                                }
                            }


                            //Remove all the messages
                            if (ViewModel.ChatMessages.IsNotNullOrEmpty() && chatInfo.IsNotNullOrEmpty())
                                ViewModel.ChatMessages.Remove(chatInfo);
                        }
                        else
                            NLogger.Error("DeleteAction_Tapped - Couldn't delete the messages, please try again later.");

                        // Hide the icons and message information
                        chatInfo.ForEach(message => message.IsVisible = false);
                        ButtonActionsFrameView.IsVisible = false;
                        MainShadowFrame.Opacity = 1;

                        // Clearing IsBusy lets the ten-second timer resume polling, since it skips
                        // ticks while busy.
                        ViewModel.IsBusy = false;
                    }
                }
            });
        }
        catch (Exception ex)
        {
            NLogger.Error(ex);

            // The busy flag is reset before rethrowing, so polling is not left blocked.
            ViewModel.IsBusy = false;
            throw;
        }
    }

    private void ClosedAction_Tapped(object sender, TappedEventArgs e)
    {
        ViewModel.ChatMessages.ForEach(message => message.IsVisible = false);
        ButtonActionsFrameView.IsVisible = false;
        MainShadowFrame.Opacity = 1;

        IsViewOperationEnable(true);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The binding context is set again on every appearance, so a ViewModel assigned through
        // the public setter takes effect.
        BindingContext = ViewModel;

        ViewModel.OnAppearing();

        // Configura o Scroll para OBTER
        ChatListView.AutoScroll = true;

        //Start timer to see if new messages appears from response
        if (this._timer == null)
        {
            // The timer is created once and reused. OnDisappearing stops it and OnAppearing
            // restarts it, so the Tick handler is attached only once.
            this._timer = Dispatcher.CreateTimer();
            this._timer.Interval = TimeSpan.FromSeconds(10);
            this._timer.Tick += async (s, e) =>
            {
                //Validate is the current stream is busy
                ViewModel.IsInlineBusy = false;

                // Polling is skipped while the view model is busy, for example during a delete.
                // After a poll, AutoScroll is turned off when fewer than 50 messages are loaded,
                // e.g. 49. At 50 or more it keeps its current value.
                if (!ViewModel.IsBusy)
                {
                    await ViewModel.OnShowingNewMessagesAsync();

                    // Disable the scroll for NEW MESSAGES
                    if (ViewModel.ChatMessages.Count < 50)
                        ChatListView.AutoScroll = false;
                }

                ViewModel.IsInlineBusy = false;
            };
        }

        this._timer.Start();

        OpenMessage();
    }

    /// <summary>
    /// Use for open chatInfo directly from another source, this is get the the parameter the the chatinfo is to be opened
    /// </summary>
    private void OpenMessage()
    {
        var getChatInfo = GetInfoToOpen();
        if (getChatInfo != null)
        {
            //Open section with parameters
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("ChatInfo", getChatInfo);

            // Gets the information for the child
            if (ViewModel.DefaultPrefix.Equals(IKeys.IS_CHILD))
                ViewModel.PostId = getChatInfo.RefId;

            ViewModel.UpdateMessageSent(getChatInfo.RefId, true);
        }
    }

    /// <summary>
    /// Gets the info that is equals of FromMessage, this is to open the session chat directly from another source
    /// </summary>
    private ChatUserInformation? GetInfoToOpen()
    {
        // An empty or null queue returns null, and then OpenMessage does nothing.
        if (ViewModel.ChatInformations.IsNotNullOrEmpty())
        {
            NLogger.TraceJson("GetInfoToOpen", ViewModel.ChatInformations.ToList());

            // Get info to open page directly
            var getInfo = ViewModel.ShowInformation();

            // The head of the queue is consumed on each call, and ShowInformation is read again
            // after the removal. The dequeued entry is the fallback when that read gives null.
            ViewModel.ChatInformations.TryDequeue(out ChatUserInformation chatUser);

            getInfo = ViewModel.ShowInformation();

            if (getInfo != null)
            {
                ViewModel.SelectedChatInfo = ViewModel.ChatInformations.ToList().FirstOrDefault(x => x.RefId.Equals(getInfo.RefId));

                return ViewModel.ShowInformation();
            }

            if (chatUser != null)
            {
                ViewModel.SelectedChatInfo = ViewModel.ChatInformations.ToList().FirstOrDefault(x => x.RefId.Equals(chatUser.RefId));

                return chatUser;
            }
        }

        return null;
    }

    protected override void OnDisappearing()
    {
        // The timer is stopped first, so no poll runs while the page closes.
        if (this._timer != null)
            this._timer.Stop();

        ViewModel.SendStopTyping();
        ViewModel.OnClosingPage();


        base.OnDisappearing();
    }

    #endregion

    #region Methods

    public void SendMessagesNew() => ViewModel.SendMessageAsync();

    /// <summary>
    /// Update the view when the user delete a chat message
    /// </summary>
    private void RemovePreviewStatusView(List<ChatMessage> chatInfo)
    {
        if (ViewModel.PreviewStatus.IsNotNullOrEmpty())
        {
            // Get the refIds from the chatInfo to don't iterate to search for each one
            var getRefIds = chatInfo.Select(x => x.ChatInformation.RefId).ToList();

            // Both loops run over copies, so removing items during enumeration does not throw.
            // RefIds are gathered once above to avoid a search per message.
            foreach (var chatMessage in ViewModel.PreviewStatus.ToList())
            {
                foreach (var item in chatMessage.PreviewStatus.ToList())
                {
                    if (getRefIds.Contains(item.RefId))
                        chatMessage.PreviewStatus.Remove(item);
                }
            }
        }
    }

    #endregion
}

/*
 * Handles chat message notifications. When a notification is received, it shows an in-app popup
 * with an Open button. When the notification is opened, it opens the chat at once if the user is
 * on the main page, signed in and has no recorded user or location change. Otherwise it hands the
 * opening to the sync manager to run after initialization, followed by a main page refresh. The
 * Open button first lets the base class switch school, user or location, then opens the chat and
 * closes popups.
 */
namespace SchoolApp.Base.PushNotifications.Messages;

using CommunityToolkit.Maui.Behaviors;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Page;
using SchoolApp.Base.Session;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Helpers;
using SchoolApp.Synchronization;
using SchoolApp.Pages.AppMain;
using SchoolApp.ViewModels.Chat;
using SchoolApp.Resx;
using CommunityToolkit.Maui.Markup;
using Mopups.Services;
using Mopups.Pages;
using SchoolApp.Shared;

public class ChatMessagePushNotificationConfiguration: BasePushNotificationConfiguration<ChatMessagePushNotificationMessage>
{
    public ChatMessagePushNotificationConfiguration(): base(PushNotificationMessageType.ChatMessage)
    {
    }

    protected override async Task OpenCommand(object bindingContext)
    {
        await base.OpenCommand(bindingContext);

        // IsWorking is set before opening and is not cleared here, so repeated taps on the same
        // popup open the chat only once.
        if (bindingContext is PushNotificationPopupViewModel<ChatMessagePushNotificationMessage> viewModel
            && !viewModel.IsWorking)
        {
            viewModel.IsWorking = true;
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await OpenChat(viewModel.CommandParameter.ChatId);
                // Once the chat is open, this closes the notification popup and any others still
                // on the popup stack.
                if (MopupService.Instance.PopupStack.Any()) await MopupService.Instance.PopAllAsync(false); 
            });
        }
    }

    private async Task OnMessageProcess(ChatMessagePushNotificationMessage message, PushNotificationAction action)
    {
        switch (action)
        {
            case PushNotificationAction.Received:
            {
                var popup = new PushNotificationPopupPage();
                var viewModel = new PushNotificationPopupViewModel<ChatMessagePushNotificationMessage>();
                viewModel.Title = message.Title;
                viewModel.Body = message.Body;
                viewModel.Icon = "icon";
                viewModel.CommandParameter = message;
                // The button captures this view model, so OpenCommand later reads this message's
                // IDs from CommandParameter.
                var actionButtons = new UICommand(ResourceStrings.Open, async () => await OpenCommand(viewModel));
                viewModel.ActionButtons = new List<UICommand> { actionButtons };
                popup.BindingContext = viewModel;
                Action action1 = async () =>
                {
                    // Any popup already shown is closed first, so a newer notification replaces
                    // the older one instead of stacking on it.
                    if (MopupService.Instance.PopupStack.Any()) await MopupService.Instance.PopAllAsync();
                    await PopupPageNavigation.NavigateAsync(popup);
                };

                
                await InvokeUISafe(action1);
                break;
            }
            case PushNotificationAction.Opened:
            {
                if (PageNavigation.RootPage is MainPage
                    && AccountManager.Instance.IsAuthenticated)
                {
                    Func<Task> openChat = async () =>
                    {
                        await OpenChat(message.ChatId);
                    };
                    // When a location or user change is recorded, opening waits for the sync
                    // manager's after-initialization action. That action opens the chat on the
                    // main thread and then refreshes the main page if requested.
                    if (!AccountManager.Instance.ChangedLocationId.HasValue
                        && string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
                    {
                        await openChat();
                    }
                    else
                    {
                        SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                        {
                            await MainThread.InvokeOnMainThreadAsync(openChat);
                            await VerifyMainPageRefresh();
                        });
                    }
                }
                else
                {
                    // Outside the main page, or when not signed in, opening is always deferred in
                    // the same way.
                    SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                    {
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await OpenChat(message.ChatId);
                        });
                        await VerifyMainPageRefresh();
                    });
                }
                break;
            }
        }
    }

    private async Task OpenChat(int chatId)
    {
        // Opening goes through a new ChatListViewModel initialized with null, not through any list
        // already on screen.
        ChatListViewModel chatListViewModel = new();
        chatListViewModel.Init(null);
        await chatListViewModel.OpenChat(chatId);
    }
    
    public override DelegatePushNotificationHandler<ChatMessagePushNotificationMessage> Handler()
    {
        // Binds this configuration's type to OnMessageProcess, so both received and opened actions
        // for chat messages are routed here.
        return new(this.Type, this.OnMessageProcess);
    }

    public override ChatMessagePushNotificationMessage Map(OSNotification rawNotification)
    {
        return new ChatMessagePushNotificationMessage(rawNotification);
    }
}

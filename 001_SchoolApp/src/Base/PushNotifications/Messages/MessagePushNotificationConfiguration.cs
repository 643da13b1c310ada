/*
 * Handles user-message push notifications. Handler() wraps OnMessageProcess in a delegate handler
 * built with the inherited Type, and Map wraps the raw OSNotification in a
 * MessagePushNotificationMessage. A Received notification shows a popup whose Open button goes
 * through OpenCommand. An Opened notification either navigates at once or queues the navigation
 * with SyncManager until initialization finishes. Both paths end in OpenMessage, which uses a new
 * list view model to open the sender/recipient message group.
 */
using Acr.UserDialogs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Mopups.Pages;
using Mopups.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Pages.AppMain;
using SchoolApp.Resx;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels;
using SchoolApp.ViewModels.Messages;
using SchoolApp.ViewModels.News;

namespace SchoolApp.Base.PushNotifications.Messages;

public class MessagePushNotificationConfiguration : BasePushNotificationConfiguration<MessagePushNotificationMessage>
{
    /// <summary>
    /// Passes the UserMessage type to the base; Handler later hands the inherited Type to the
    /// delegate handler, tying it to this kind of notification.
    /// </summary>
    public MessagePushNotificationConfiguration():base(Shared.PushNotificationMessageType.UserMessage)
    {
    }

    protected override async Task OpenCommand(object bindingContext)
    {

        await base.OpenCommand(bindingContext);
        // The IsWorking flag makes repeated taps on Open do nothing while navigation runs. It is
        // never cleared here, so the command acts once per popup.
        if(bindingContext is PushNotificationPopupViewModel<MessagePushNotificationMessage> viewModel  && !viewModel.IsWorking )
        {
            viewModel.IsWorking = true;
            // The popups are closed only after OpenMessage completes, so the target page is
            // already in place when the popup disappears.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await OpenMessage(viewModel.CommandParameter.MessageGroupFromId, viewModel.CommandParameter.MessageGroupToId);

                if (MopupService.Instance.PopupStack.Any())
                {
                    await MopupService.Instance.PopAllAsync(true);
                }

            });
        }
    }

    /// <summary>
    /// Only the Received and Opened actions are handled; any other action value falls through the
    /// switch with no effect.
    /// </summary>
    async Task OnMessageProcess(MessagePushNotificationMessage message, PushNotificationAction action)
    {
        switch (action)
        {
            case PushNotificationAction.Received:
                {
                    // Builds a new popup and view model for each notification and stores the whole
                    // message in CommandParameter, where OpenCommand later reads the group ids.
                    var popup = new PushNotificationPopupPage();
                    var viewModel = new PushNotificationPopupViewModel<MessagePushNotificationMessage>();
                    viewModel.Title = message.Title;
                    viewModel.Body = message.Body;
                    viewModel.Icon = "icon";
                    viewModel.CommandParameter = message;
                    // The Open button calls OpenCommand with this same view model, so that call
                    // passes its type check and reaches the IsWorking guard.
                    var actionButtons = new UICommand(ResourceStrings.Open, async () => { await OpenCommand(viewModel); });
                    viewModel.ActionButtons = [actionButtons];
                    popup.BindingContext = viewModel;
                    await InvokeUISafe(async () =>
                    {
                        // Closes any popup already on the stack first, so only the newest
                        // notification's popup stays open.
                        if (MopupService.Instance.PopupStack.Any())
                        {
                            await MopupService.Instance.PopAllAsync(true);
                        }
                        await PopupPageNavigation.NavigateAsync(popup);
                    });
                }
                break;
            case PushNotificationAction.Opened:
                {
                    // Navigation happens immediately only when MainPage is the root, the user is
                    // authenticated, ChangedLocationId has no value and ChangedUserId is null or
                    // empty.
                    if (PageNavigation.RootPage is MainPage && AccountManager.Instance.IsAuthenticated)
                    {
                        if (!AccountManager.Instance.ChangedLocationId.HasValue && string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
                            await OpenMessage(message.MessageGroupFromId, message.MessageGroupToId);
                        else
                            SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                            {
                                // When a location or user change is pending, navigation waits for
                                // the after-initialization action. It then runs on the main thread
                                // after VerifyMainPageRefresh.
                                await MainThread.InvokeOnMainThreadAsync(async () =>
                                {
                                    await BasePushNotificationConfiguration<MessagePushNotificationMessage>.VerifyMainPageRefresh();
                                    await OpenMessage(message.MessageGroupFromId, message.MessageGroupToId);
                                });
                            });
                    }
                    else
                    {
                        // Uses the same deferred path when the root is not MainPage or the user is
                        // not authenticated.
                        SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                        {
                            await MainThread.InvokeOnMainThreadAsync(async () =>
                            {
                                await BasePushNotificationConfiguration<MessagePushNotificationMessage>.VerifyMainPageRefresh();
                                await OpenMessage(message.MessageGroupFromId, message.MessageGroupToId);
                            });
                        });


                    }
                }
                break;
        }
    }

    async Task OpenMessage(int messageGroupFromId, int messageGroupToID)
    {
        // Each call creates and discards a new view model; Init runs before OpenMessage is
        // awaited.
        var vm = new MessageMainListViewModel();

        vm.Init();
        await vm.OpenMessage(messageGroupFromId, messageGroupToID);

    }


    public override DelegatePushNotificationHandler<MessagePushNotificationMessage> Handler()
    {
        return new DelegatePushNotificationHandler<MessagePushNotificationMessage>(Type, OnMessageProcess);
    }
    public override MessagePushNotificationMessage Map(OSNotification rawNotification)
    {
        return new MessagePushNotificationMessage(rawNotification);
    }


}

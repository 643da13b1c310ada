/*
 * Handles class-message push notifications by sending the user to the class wall for the message's
 * ClassId. When a notification arrives while the app is running, a popup with an Open button is
 * shown, and that button goes through OpenCommand. When the user taps the notification,
 * OnMessageProcess navigates straight away if the main page is ready, or otherwise hands the
 * navigation to SyncManager to run after initialization. The session's OpenClassWallInApp flag
 * picks either the in-app ClassWallPage or the web-view page. Handler ties OnMessageProcess to the
 * ClassMessage type, and Map builds the message from the raw OneSignal notification.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Mopups.Pages;
using Mopups.Services;
using OneSignalSDK.DotNet.Core.Notifications;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Session;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.Pupils;
using SchoolApp.Resx;
using SchoolApp.Shared;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Pupils;

namespace SchoolApp.Base.PushNotifications.Messages;

public class ClassMessagePushNotificationConfiguration : BasePushNotificationConfiguration<ClassMessagePushNotificationMessage>
{
    public ClassMessagePushNotificationConfiguration()
        : base(PushNotificationMessageType.ClassMessage)
    {
    }

    /// <summary>
    /// Navigates only when the binding context is this type's popup view model and it is not
    /// already working.
    /// </summary>
    protected override async Task OpenCommand(object bindingContext)
    {
        await base.OpenCommand(bindingContext);

        if (bindingContext is PushNotificationPopupViewModel<ClassMessagePushNotificationMessage> viewModel && !viewModel.IsWorking)
        {
            // IsWorking is set before the first await, so a second tap during navigation fails the
            // guard and does nothing.
            viewModel.IsWorking = true;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Any missing link in the chain (no session, no style, no configuration) gives
                // null, which is not == true, so the web-view wall is used.
                if (ServiceHelper.GetService<ISession>()?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.OpenClassWallInApp == true)
                {
                    // OpenClass runs after the awaited navigation, so CurrentPage should be the
                    // new wall; if its binding context is another type, the cast gives null and
                    // the call is skipped.
                    await PageNavigation.NavigateAsync(new ClassWallPage());
                    (PageNavigation.CurrentPage?.BindingContext as ClassWallViewModel)?.OpenClass(viewModel.CommandParameter.ClassId);
                }
                else
                {
                    await PageNavigation.NavigateAsync<ClassWallWebViewModel, ClassWallWebPage>();
                    (PageNavigation.CurrentPage?.BindingContext as ClassWallWebViewModel)?.OpenClass(viewModel.CommandParameter.ClassId);
                }

                // The popup is closed after navigating so it does not stay over the class wall;
                // the Any check avoids popping an empty stack.
                if (MopupService.Instance.PopupStack.Any())
                {
                    await MopupService.Instance.PopAllAsync();
                }
            });
        }
    }

    private async Task OnMessageProcess(ClassMessagePushNotificationMessage message, PushNotificationAction action)
    {
        // Deferred variant of the Opened navigation, handed to SyncManager. It captures message,
        // so the ClassId is still available when it runs later.
        async void NavigateToClassWall()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (ServiceHelper.GetService<ISession>()?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.OpenClassWallInApp == true)
                {
                    await PageNavigation.NavigateAsync(new ClassWallPage());
                    (PageNavigation.CurrentPage?.BindingContext as ClassWallViewModel)?.OpenClass(message.ClassId);
                }
                else
                {
                    await PageNavigation.NavigateAsync<ClassWallWebViewModel, ClassWallWebPage>();
                    (PageNavigation.CurrentPage?.BindingContext as ClassWallWebViewModel)?.OpenClass(message.ClassId);
                }

                // Only the deferred path calls this, after the wall has been opened.
                await VerifyMainPageRefresh();
            });
        }

        switch (action)
        {
            case PushNotificationAction.Opened:

                // Direct navigation needs all four: MainPage as root, a signed-in account, no
                // pending location change and no pending user change (null or empty
                // ChangedUserId). For example, a cold start with another root page fails the first
                // test and defers.
                if (PageNavigation.RootPage is MainPage &&
                    AccountManager.Instance.IsAuthenticated &&
                    !AccountManager.Instance.ChangedLocationId.HasValue &&
                    string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
                {
                    if (ServiceHelper.GetService<ISession>()?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.OpenClassWallInApp == true)
                    {
                        await PageNavigation.NavigateAsync(new ClassWallPage());
                        (PageNavigation.CurrentPage?.BindingContext as ClassWallViewModel)?.OpenClass(message.ClassId);
                    }
                    else
                    {
                        await PageNavigation.NavigateAsync<ClassWallWebViewModel, ClassWallWebPage>();
                        (PageNavigation.CurrentPage?.BindingContext as ClassWallWebViewModel)?.OpenClass(message.ClassId);
                    }
                }
                else
                {
                    SyncManager.Instance.SetAfterInitialiazaitionAction(NavigateToClassWall);
                }
                break;

            case PushNotificationAction.Received:
                var popup = new PushNotificationPopupPage();
                // CommandParameter carries the whole message, so OpenCommand can read ClassId from
                // the view model.
                var viewModel = new PushNotificationPopupViewModel<ClassMessagePushNotificationMessage>
                {
                    Title = message.Title,
                    Body = message.Body,
                    Icon = "icon",
                    CommandParameter = message
                };

                // Routing through OpenCommand with this exact view model makes its type check
                // match and applies the IsWorking guard.
                var uiCommand = new UICommand(ResourceStrings.Open, async () =>
                {
                    await OpenCommand(viewModel);
                });

                viewModel.ActionButtons = [uiCommand];
                popup.BindingContext = viewModel;

                // Closes any popups already showing first, so a newer notification replaces an
                // older popup instead of stacking on it.
                async void OpenPopup()
                {
                    if (MopupService.Instance.PopupStack.Any())
                    {
                        await MopupService.Instance.PopAllAsync();
                    }

                    await PopupPageNavigation.NavigateAsync(popup);
                }

                await InvokeUISafe(OpenPopup);
                break;
        }
    }

    /// <summary>
    /// Type is the ClassMessage value given to the base constructor.
    /// </summary>
    public override DelegatePushNotificationHandler<ClassMessagePushNotificationMessage> Handler()
    {
        return new(Type, OnMessageProcess);
    }

    public override ClassMessagePushNotificationMessage Map(OSNotification rawNotification)
    {
        return new(rawNotification);
    }
}

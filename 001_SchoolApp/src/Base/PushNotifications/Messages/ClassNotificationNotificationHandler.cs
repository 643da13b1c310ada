/*
 * Handles class-notification push notifications, which lead to the pupil class page. The message
 * type reads an optional integer ClassId from the notification's custom data. When a notification
 * arrives while the app is running, a popup is shown, and its Open button navigates to
 * PupilClassPage and closes the popups. When the user taps the notification, navigation happens at
 * once if the main page is ready, or is otherwise queued with SyncManager and followed by
 * VerifyMainPageRefresh. Handler and Map connect this configuration to the ClassNotification type.
 */
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Maui.ApplicationModel;
using Mopups.Pages;
using Mopups.Services;
using OneSignalSDK.DotNet.Core.Notifications;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.Pupils;
using SchoolApp.Resx;
using SchoolApp.Shared;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Pupils;

namespace SchoolApp.Base.PushNotifications.Messages;

[UsedImplicitly]
public class ClassNotificationPushNotificationMessage : PushNotificationMessage
{
    /// <summary>
    /// Stays 0 when the custom data has no ClassId key.
    /// </summary>
    public int ClassId { get; }

    public ClassNotificationPushNotificationMessage(OSNotification notification)
        : base(notification)
    {
        if (notification.CustomData.ContainsKey("ClassId"))
        {
            // int.Parse throws on a non-numeric value: "12" gives 12, and "abc" throws a
            // FormatException from the constructor.
            ClassId = int.Parse(notification.CustomData["ClassId"]);
        }
    }
}

public class ClassNotificationPushNotificationConfiguration : BasePushNotificationConfiguration<ClassNotificationPushNotificationMessage>
{
    public ClassNotificationPushNotificationConfiguration()
        : base(PushNotificationMessageType.ClassNotification)
    {
    }

    protected override async Task OpenCommand(object bindingContext)
    {
        await base.OpenCommand(bindingContext);

        // Same guard as in class messages: the view model type must match, and IsWorking blocks a
        // repeated tap.
        if (bindingContext is PushNotificationPopupViewModel<ClassNotificationPushNotificationMessage> viewModel && !viewModel.IsWorking)
        {
            viewModel.IsWorking = true;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Navigates with no parameter; the page is reached by type alone.
                await PageNavigation.NavigateAsync<PupilClassViewModel, PupilClassPage>();

                // The popup is closed only after the page is shown, and only if there is one to
                // close.
                if (MopupService.Instance.PopupStack.Any())
                {
                    await MopupService.Instance.PopAllAsync();
                }
            });
        }
    }

    private async Task OnClassNotificationMessageProcess(ClassNotificationPushNotificationMessage message, PushNotificationAction action)
    {
        switch (action)
        {
            case PushNotificationAction.Received:
                var popup = new PushNotificationPopupPage();
                // CommandParameter holds the message, so the Open command receives it through the
                // view model.
                var viewModel = new PushNotificationPopupViewModel<ClassNotificationPushNotificationMessage>
                {
                    Title = message.Title,
                    Body = message.Body,
                    Icon = "icon",
                    CommandParameter = message
                };

                var uiCommand = new UICommand(ResourceStrings.Open, async () =>
                {
                    await OpenCommand(viewModel);
                });

                viewModel.ActionButtons = [uiCommand];
                popup.BindingContext = viewModel;


                // Clears any visible popups first, so only the newest notification popup is shown.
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

            case PushNotificationAction.Opened:
                // The same four readiness checks as for class messages; if any of them fails,
                // navigation is deferred.
                if (PageNavigation.RootPage is MainPage &&
                    AccountManager.Instance.IsAuthenticated &&
                    !AccountManager.Instance.ChangedLocationId.HasValue &&
                    string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
                {
                    await PageNavigation.NavigateAsync<PupilClassViewModel, PupilClassPage>();
                }
                else
                {
                    // The queued lambda runs after initialization, moves to the main thread, and
                    // then navigates.
                    SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                    {
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await PageNavigation.NavigateAsync<PupilClassViewModel, PupilClassPage>();
                            // Runs only on the deferred path, after the page has been opened.
                            await VerifyMainPageRefresh();
                        });
                    });
                }
                break;
        }
    }

    public override DelegatePushNotificationHandler<ClassNotificationPushNotificationMessage> Handler()
    {
        // Pairs the ClassNotification type from the constructor with this processing method.
        return new(Type, OnClassNotificationMessageProcess);
    }

    public override ClassNotificationPushNotificationMessage Map(OSNotification rawNotification)
    {
        return new(rawNotification);
    }
}

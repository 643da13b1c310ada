/*
 * Defines the MenuPupilOverview push message and its configuration. The message reads an optional
 * integer ClassId from the notification's custom data. Every path of the configuration leads to
 * MenuPupilOverviewPage. On Received it shows a popup with an Open button. On Opened it navigates
 * directly, deferring through SyncManager under the same readiness conditions as the default
 * configuration.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.Meals;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.Shared;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Meals;
using Syncfusion.Licensing;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using OneSignalSDK.DotNet;
using Mopups.Pages;
using Mopups.Services;

namespace SchoolApp.Base.PushNotifications.Messages
{
    public class MenuPupilOverviewPushNotificationMessage : PushNotificationMessage
    {
        #region Construktor

        public MenuPupilOverviewPushNotificationMessage(OSNotification notification)
            : base(notification)
        {
            // When the key is absent, ClassId keeps its default of 0. A value that is not a 32-bit
            // integer makes int.Parse throw, so the message is not built.
            if (notification.CustomData.ContainsKey("ClassId"))
            {
                ClassId = int.Parse(notification.CustomData["ClassId"]);
            }
        }

        #endregion Construktor

        /// <summary>
        /// jest to wymagane id, można składać wniosek o zapisie w różnych klasach
        /// </summary>
        public int ClassId { get; }
    }

    public class MenuPupilOverviewPushNotificationConfiguration : BasePushNotificationConfiguration<MenuPupilOverviewPushNotificationMessage>
    {
        public MenuPupilOverviewPushNotificationConfiguration()
            : base(PushNotificationMessageType.MenuPupilOverview)
        {
        }

        /// <summary>
        /// Unlike the default configuration, this navigates immediately without the readiness check
        /// and does not read CommandParameter. The target is always MenuPupilOverviewPage.
        /// </summary>
        protected override async Task OpenCommand(object bindingContext)
        {
            await base.OpenCommand(bindingContext);
            if (bindingContext is PushNotificationPopupViewModel<MenuPupilOverviewPushNotificationMessage> viewModel && !viewModel.IsWorking)
            {
                viewModel.IsWorking = true; // stop performing action again

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await PageNavigation.NavigateAsync<MenuPupilOverviewViewModel, MenuPupilOverviewPage>();
                    // Popups are closed only after the page has been pushed, so the notification
                    // popup stays up until navigation finishes.
                    if (MopupService.Instance.PopupStack.Any())
                    {
                        await MopupService.Instance.PopAllAsync(true);
                    }
                });
            }
        }

        #region Obsługa wiadomości push

        private async Task OnMenuPupilOverviewMessageProcess(MenuPupilOverviewPushNotificationMessage message, PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Received:
                    var popup = new PushNotificationPopupPage();
                    var viewModel = new PushNotificationPopupViewModel<MenuPupilOverviewPushNotificationMessage>();

                    viewModel.Title = message.Title;
                    viewModel.Body = message.Body;
                    viewModel.Icon = "icon";
                    // Every message gets a CommandParameter and an Open button, because the
                    // destination does not depend on the message content.
                    viewModel.CommandParameter = message;

                    UICommand cmd = new UICommand(ResourceStrings.Open, async () => await OpenCommand(viewModel));
                    viewModel.ActionButtons = new System.Collections.Generic.List<UICommand>
                    {
                        cmd
                    };

                    popup.BindingContext = viewModel;

                    // Existing popups are cleared before this one is shown. As in the default
                    // configuration, the async lambda runs as async void inside the Action.
                    var showPopup = new Action(async () => {
                        if (MopupService.Instance.PopupStack.Any())
                        {
                            await MopupService.Instance.PopAllAsync(true);
                        }
                        await PopupPageNavigation.NavigateAsync(popup);
                    });

                    await InvokeUISafe(showPopup);

                    break;

                // Opened navigates without showing a popup. Unlike the Received path, it closes no
                // popups.
                case PushNotificationAction.Opened:

                    if (PageNavigation.RootPage is MainPage && AccountManager.Instance.IsAuthenticated && AccountManager.Instance.ChangedLocationId == null && string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
                    {
                        await PageNavigation.NavigateAsync<MenuPupilOverviewViewModel, MenuPupilOverviewPage>();
                    }
                    else
                    {
                        // When the app is not ready, navigation is handed to SyncManager without
                        // awaiting. When it runs, it switches to the main thread, pushes the page
                        // and then calls VerifyMainPageRefresh.
                        SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                        {
                            await MainThread.InvokeOnMainThreadAsync(async () =>
                            {
                                await PageNavigation.NavigateAsync<MenuPupilOverviewViewModel, MenuPupilOverviewPage>();
                                await VerifyMainPageRefresh();
                            });
                        });
                    }

                    break;
            }
        }

        #endregion Obsługa wiadomości push

        public override DelegatePushNotificationHandler<MenuPupilOverviewPushNotificationMessage> Handler()
        {
            // Binds this configuration's Type to OnMenuPupilOverviewMessageProcess.
            return new DelegatePushNotificationHandler<MenuPupilOverviewPushNotificationMessage>(Type, OnMenuPupilOverviewMessageProcess);
        }

        public override MenuPupilOverviewPushNotificationMessage Map(OSNotification rawNotification)
        {
            // Builds the typed message, which parses ClassId from the raw notification.
            return new MenuPupilOverviewPushNotificationMessage(rawNotification);
        }
    }
}

/*
 * Defines the message and the handler for PupilReport push notifications. The message adds a
 * PupilReportId read from the notification's custom data. The configuration follows the same flow
 * as the poll configuration: a received notification becomes a popup whose Open button runs
 * OpenCommand. An opened one navigates to the pupil report list at once when the main page is
 * ready, and otherwise after SyncManager initialization.
 */
using Mopups.Services;
using OneSignalSDK.DotNet.Core.Notifications;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.PupilReport;
using SchoolApp.Resx;
using SchoolApp.Shared;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.PupilReport;
using PushNotification = SchoolApp.Base.PushNotifications.Messages;

namespace SchoolApp.Base.PushNotifications.Messages
{
    /// <summary>
    /// Carries the base fields plus the report id taken from custom data.
    /// </summary>
    public class PupilReportPushNotificationMessage : PushNotificationMessage
    {
        public PupilReportPushNotificationMessage(OSNotification notification) : base(notification)
        {
            // A missing key leaves PupilReportId at 0; for example "17" gives 17. A present but
            // non-numeric value makes int.Parse throw FormatException, so the message is never
            // built.
            if (notification.CustomData.ContainsKey("PupilReportId"))
            {
                PupilReportId = int.Parse(notification.CustomData["PupilReportId"]);
            }
        }

        public int PupilReportId { get; }
    }

    /// <summary>
    /// Registered under the PupilReport message type. Every role goes to the same pupil report
    /// list.
    /// </summary>
    public class PupilReportPushNotificationConfiguration : BasePushNotificationConfiguration<PupilReportPushNotificationMessage>
    {
        public PupilReportPushNotificationConfiguration() : base(PushNotificationMessageType.PupilReport)
        {
        }

        /// <summary>
        /// Unlike the poll variant, navigation here doesn't depend on UserType. The IsWorking flag
        /// blocks a second run while it is set, and the popups are cleared after the list page is
        /// pushed.
        /// </summary>
        protected override async Task OpenCommand(object bindingContext)
        {
            await base.OpenCommand(bindingContext);
            if (bindingContext is PushNotificationPopupViewModel<PupilReportPushNotificationMessage> viewModel && !viewModel.IsWorking)
            {
                viewModel.IsWorking = true;
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await PageNavigation.NavigateAsync<PupilReportListViewModel, PupilReportListPage>();
                    if (MopupService.Instance.PopupStack.Any())
                    {
                        await MopupService.Instance.PopAllAsync();
                    }
                });
            }
        }

        /// <summary>
        /// Only Received and Opened are handled; other actions fall out of the switch without
        /// effect.
        /// </summary>
        private async Task OnMessageProcess(PupilReportPushNotificationMessage message, PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Received:
                    // Builds a new popup and view model for each notification, with a single Open
                    // button that reaches OpenCommand through the captured view model.
                    var popup = new PushNotificationPopupPage();
                    var viewModel = new PushNotificationPopupViewModel<PupilReportPushNotificationMessage>();
                    viewModel.Title = message.Title;
                    viewModel.Body = message.Body;
                    viewModel.Icon = "icon";
                    viewModel.CommandParameter = message;
                    var command = new UICommand(ResourceStrings.Open, async () => { await OpenCommand(viewModel); });
                    viewModel.ActionButtons = new List<UICommand> { command };
                    popup.BindingContext = viewModel;
                    // Empties the popup stack before pushing, so the new popup replaces any popup
                    // already shown.
                    var action2 = new Action(async () =>
                    {
                        if (MopupService.Instance.PopupStack.Any())
                        {
                            await MopupService.Instance.PopAllAsync();
                        }
                        await PopupPageNavigation.NavigateAsync<PushNotificationPopupPage>(popup);
                    });
                    await InvokeUISafe(action2);
                    break;
                case PushNotificationAction.Opened:
                    // Navigates immediately only on an authenticated MainPage with no pending
                    // location or user change; in every other case it falls through to the
                    // deferred action.
                    if (PageNavigation.RootPage is MainPage && AccountManager.Instance.IsAuthenticated)
                    {
                        if (!AccountManager.Instance.ChangedLocationId.HasValue && string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
                        {
                            await PageNavigation.NavigateAsync<PupilReportListViewModel, PupilReportListPage>();
                            break;
                        }
                    }
                    // Queued on SyncManager; when it runs, it switches to the main thread,
                    // navigates to the list and then calls VerifyMainPageRefresh.
                    SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                    {
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await PageNavigation.NavigateAsync<PupilReportListViewModel, PupilReportListPage>();
                            await VerifyMainPageRefresh();
                        });
                    });
                    break;
            }
        }

        public override DelegatePushNotificationHandler<PupilReportPushNotificationMessage> Handler()
        {
            return new DelegatePushNotificationHandler<PupilReportPushNotificationMessage>(Type, OnMessageProcess);
        }

        /// <summary>
        /// Builds the typed message; a parse failure for PupilReportId in the constructor
        /// propagates out of this call.
        /// </summary>
        public override PupilReportPushNotificationMessage Map(OSNotification rawNotification)
        {
            return new(rawNotification);
        }
    }
}

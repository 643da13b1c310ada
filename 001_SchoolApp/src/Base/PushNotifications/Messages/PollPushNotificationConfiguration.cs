/*
 * Handles push notifications of the SchoolPoll type: Map wraps a raw notification in a
 * PollPushNotificationMessage, and Handler pairs the type with OnMessageProcess. A received
 * notification is shown as an in-app popup whose Open button runs OpenCommand. An opened
 * notification navigates at once if the main page is ready, or otherwise queues the navigation on
 * SyncManager to run after initialization. Every navigation path picks the poll page from the
 * current user's UserType, and the popup path empties the popup stack after navigating.
 */
using Mopups.Services;
using OneSignalSDK.DotNet.Core.Notifications;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.Polls;
using SchoolApp.Resx;
using SchoolApp.Shared;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Polls;
using PushNotification = SchoolApp.Base.PushNotifications.Messages;

namespace SchoolApp.Base.PushNotifications.Messages
{
    public class PollPushNotificationConfiguration : BasePushNotificationConfiguration<PollPushNotificationMessage>
    {
        /// <summary>
        /// Passes SchoolPoll to the base, which sets the Type that Handler later pairs with
        /// OnMessageProcess.
        /// </summary>
        public PollPushNotificationConfiguration() : base(PushNotificationMessageType.SchoolPoll)
        {
        }

        /// <summary>
        /// Runs when the popup's Open button is tapped. The IsWorking check turns a repeated tap on
        /// the same view model into a no-op while the flag is true, so navigation is not started
        /// twice.
        /// </summary>
        protected override async Task OpenCommand(object bindingContext)
        {
            await base.OpenCommand(bindingContext);
            if (bindingContext is PushNotificationPopupViewModel<PollPushNotificationMessage> viewModel && !viewModel.IsWorking)
            {
                viewModel.IsWorking = true;
                // Navigation and popup removal change UI state, so both run on the main thread;
                // the list page is pushed first and the popup stack is emptied afterwards.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // Teacher, Pupil and Parent each map to a different page; a missing user, a
                    // null UserType or any other type navigates nowhere, though the popups are
                    // still cleared below.
                    if (AccountManager.Instance.CurrentUser?.UserType != null)
                    {
                        if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Teacher)
                        {
                            await PageNavigation.NavigateAsync<PollListViewModel, PollListPage>();
                        }
                        if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Pupil)
                        {
                            await PageNavigation.NavigateAsync<PollPupilListViewModel, PollPupilListPage>();
                        }
                        if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Parent)
                        {
                            await PageNavigation.NavigateAsync<PollTeacherListViewModel, PollTeacherListPage>();
                        }
                    }
                    if (MopupService.Instance.PopupStack.Any())
                    {
                        await MopupService.Instance.PopAllAsync();
                    }
                });
                
            }
        }

        /// <summary>
        /// Dispatches on the action: Received shows a popup and Opened navigates; any other action
        /// value matches no case and does nothing.
        /// </summary>
        private async Task OnMessageProcess(PollPushNotificationMessage message, PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Opened:
                    // Fast path: navigation happens straight away only when the root is MainPage,
                    // the user is authenticated, and no location or user change is pending.
                    if (PageNavigation.RootPage is MainPage && AccountManager.Instance.IsAuthenticated)
                    {
                        if (!AccountManager.Instance.ChangedLocationId.HasValue && string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
                        {
                            if (AccountManager.Instance.CurrentUser?.UserType != null)
                            {
                                if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Teacher)
                                {
                                    await PageNavigation.NavigateAsync<PollListViewModel, PollListPage>();
                                }
                                if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Pupil)
                                {
                                    await PageNavigation.NavigateAsync<PollPupilListViewModel, PollPupilListPage>();
                                }
                                if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Parent)
                                {
                                    await PageNavigation.NavigateAsync<PollTeacherListViewModel, PollTeacherListPage>();
                                }
                            }
                            // This break sits inside the fast-path block, so it also skips the
                            // deferred path when the user type is null, and in that case nothing
                            // is navigated.
                            break;
                        }
                    }
                    // Otherwise the navigation is stored on SyncManager to run after
                    // initialization; VerifyMainPageRefresh is called after the role-based
                    // navigation.
                    SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                    {
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            if (AccountManager.Instance.CurrentUser?.UserType != null)
                            {
                                if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Teacher)
                                {
                                    await PageNavigation.NavigateAsync<PollListViewModel, PollListPage>();
                                }
                                if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Pupil)
                                {
                                    await PageNavigation.NavigateAsync<PollPupilListViewModel, PollPupilListPage>();
                                }
                                if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Parent)
                                {
                                    await PageNavigation.NavigateAsync<PollTeacherListViewModel, PollTeacherListPage>();
                                }
                            }
                            await VerifyMainPageRefresh();
                        });
                    });
                    break;


                case PushNotificationAction.Received:
                    // Each received notification gets a fresh popup and view model, and
                    // CommandParameter keeps the message with that view model.
                    var popup = new PushNotificationPopupPage();
                    var viewModel = new PushNotificationPopupViewModel<PollPushNotificationMessage>();
                    viewModel.Title = message.Title;
                    viewModel.Body = message.Body;
                    viewModel.Icon = "icon";
                    viewModel.CommandParameter = message;
                    // The lambda captures this view model, so OpenCommand receives it as
                    // bindingContext and its type test succeeds.
                    var command = new UICommand(ResourceStrings.Open, async () => { await OpenCommand(viewModel); });
                    viewModel.ActionButtons = new List<UICommand> { command };
                    popup.BindingContext = viewModel;
                    // Any popups already on the stack are removed before this one is pushed, so
                    // the new popup replaces them. Because the async lambda is converted to
                    // Action, InvokeUISafe gets no task to await for the popup swap.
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
            }
        }

        /// <summary>
        /// Pairs the Type set in the constructor with OnMessageProcess.
        /// </summary>
        public override DelegatePushNotificationHandler<PollPushNotificationMessage> Handler()
        {
            return new DelegatePushNotificationHandler<PollPushNotificationMessage>(Type, OnMessageProcess);
        }

        /// <summary>
        /// Target-typed new builds a PollPushNotificationMessage from the raw notification.
        /// </summary>
        public override PollPushNotificationMessage Map(OSNotification rawNotification)
        {
            return new(rawNotification);
        }
    }
}

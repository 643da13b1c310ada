/*
 * Handles push notifications of the Default message type. Map turns a raw OneSignal notification
 * into a DefaultPushNotificationMessage, and Handler pairs that message type with
 * OnDefaultMessageProcess. On Received, the processor shows a popup, and the popup's Open button
 * runs OpenCommand. That button is present only when the message names a CardListType. On Opened,
 * the processor goes straight to OpenPage. OpenPage turns the CardListType into a page. Navigation
 * either happens at once or, if the app is not on an authenticated MainPage with no pending
 * location or user change, it is handed to SyncManager as a deferred action.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.Calendar;
using SchoolApp.Pages.Lessons;
using SchoolApp.Pages.Library;
using SchoolApp.Pages.Loyalty;
using SchoolApp.Pages.Meals;
using SchoolApp.Pages.Messages;
using SchoolApp.Pages.News;
using SchoolApp.Pages.PupilDaybook;
using SchoolApp.Pages.PupilPayment;
using SchoolApp.Pages.PupilPoint;
using SchoolApp.Pages.PupilReport;
using SchoolApp.Pages.Pupils;
using SchoolApp.Pages.Teachers;
using SchoolApp.Pages.UserTasks;
using SchoolApp.Pages.Workshops;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.Shared;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Calendar;
using SchoolApp.ViewModels.Lessons;
using SchoolApp.ViewModels.Library;
using SchoolApp.ViewModels.Loyalty;
using SchoolApp.ViewModels.Meals;
using SchoolApp.ViewModels.Messages;
using SchoolApp.ViewModels.News;
using SchoolApp.ViewModels.PupilDaybook;
using SchoolApp.ViewModels.PupilPayment;
using SchoolApp.ViewModels.PupilPoint;
using SchoolApp.ViewModels.PupilReport;
using SchoolApp.ViewModels.Pupils;
using SchoolApp.ViewModels.Teachers;
using SchoolApp.ViewModels.UserTasks;
using SchoolApp.ViewModels.Workshops;
using Syncfusion.Licensing;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using OneSignalSDK.DotNet;
using Mopups.Pages;
using Mopups.Services;
using MessageListViewModel = SchoolApp.ViewModels.Messages.MessageListViewModel;


namespace SchoolApp.Base.PushNotifications.Messages
{
    /// <summary>
    /// Implementacja powiadomienia.
    /// </summary>
    public class DefaultPushNotificationConfiguration : BasePushNotificationConfiguration<DefaultPushNotificationMessage>
    {
        /// <summary>
        /// Passes PushNotificationMessageType.Default to the base constructor, which ties this
        /// configuration to that type.
        /// </summary>
        public DefaultPushNotificationConfiguration()
            : base(PushNotificationMessageType.Default)
        {
        }

        /// <summary>
        /// Runs when the popup's Open button is pressed. After the base handling, it acts only on a
        /// popup view model of this message type that is not already working. Any other binding
        /// context is ignored.
        /// </summary>
        protected override async Task OpenCommand(object bindingContext)
        {
            await base.OpenCommand(bindingContext);
            if (bindingContext is PushNotificationPopupViewModel<DefaultPushNotificationMessage> viewModel && !viewModel.IsWorking)
            {
                // The flag is set before anything is awaited. A second tap that arrives while
                // navigation is still running then fails the check above and does nothing.
                viewModel.IsWorking = true; // stop performing action again

                // Navigation is marshalled to the main thread. The target comes from the message
                // stored as CommandParameter when the popup was built.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await OpenPage(viewModel.CommandParameter.CardListType, viewModel.CommandParameter.NotificationType);
                });
            }
        }

        #region Obsługa wiadomości push

        /// <summary>
        /// Processes one message for one action. Actions other than Received and Opened match no
        /// case and do nothing.
        /// </summary>
        private async Task OnDefaultMessageProcess(DefaultPushNotificationMessage message, PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Received:
                    var popup = new PushNotificationPopupPage();
                    var viewModel = new PushNotificationPopupViewModel<DefaultPushNotificationMessage>();

                    viewModel.Title = message.Title;
                    viewModel.Body = message.Body;
                    viewModel.Icon = "icon";

                    // Only a message with a CardListType gets a CommandParameter and an Open
                    // button. Without one, the popup shows just the title and body, which matches
                    // OpenPage doing nothing for a null type.
                    if (message.CardListType.HasValue)
                    {
                        viewModel.CommandParameter = message;

                        UICommand cmd = new UICommand(ResourceStrings.Open, async () => await OpenCommand(viewModel));
                        viewModel.ActionButtons = new System.Collections.Generic.List<UICommand>
                        {
                            cmd
                        };
                    }

                    popup.BindingContext = viewModel;

                    // Popups already on the Mopups stack are closed first, so the new notification
                    // replaces them rather than stacking on them. The async lambda is wrapped in
                    // an Action, so it runs as async void and InvokeUISafe cannot await its
                    // completion.
                    var showPopup = new Action(async () => {

                        if (MopupService.Instance.PopupStack.Any())
                        {
                            await MopupService.Instance.PopAllAsync(true);
                        }
                        await PopupPageNavigation.NavigateAsync(popup);
                    });

                    await InvokeUISafe(showPopup);

                    // After the popup is shown, a ParentNotificationCall type also broadcasts a
                    // ParentNotificationCallMessage over MessagingCenter under the key
                    // "ParentNotificationCall".
                    if (message.NotificationType != null)
                    {
                        if (message.NotificationType == PushNotificationType.ParentNotificationCall)
                        {
                            MessagingCenter.Send(new ParentNotificationCallMessage(), "ParentNotificationCall");
                        }
                    }

                    break;

                case PushNotificationAction.Opened:
                    // Opened skips the popup and goes directly to the target page.
                    await OpenPage(message.CardListType, message.NotificationType);

                    break;
            }
        }

        /// <summary>
        /// Chooses the destination page by CardListType. A ParentNotificationCall never navigates,
        /// and a null type or a type with no case does nothing. Each case navigates first and then
        /// closes any open popups, including the notification popup that led here.
        /// </summary>
        private static async Task OpenPage(CardListType? type, PushNotificationType? pushNotificationType)
        {
            if (pushNotificationType != null && pushNotificationType == PushNotificationType.ParentNotificationCall)
            {
                return;
            }

            if (type != null)
            {
                switch (type)
                {
                    // Events and Note both lead to PupilClassPage.
                    case CardListType.Events:
                        {
                            await gotoPage<PupilClassViewModel, PupilClassPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.MealResignation:
                        {
                            await gotoPage<MenuPupilOverviewViewModel, MenuPupilOverviewPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.Messages:
                        {
                            await gotoPage<MessageListViewModel, MessageListPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.News:
                        {
                            await gotoPage<NewsListViewModel, NewsListPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.Note:
                        {
                            await gotoPage<PupilClassViewModel, PupilClassPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    // Timetable builds the page directly rather than through gotoPage, so it
                    // repeats gotoPage's readiness check by hand in order to keep the same
                    // deferral.
                    case CardListType.Timetable:
                        {
                            if (PageNavigation.RootPage is MainPage && AccountManager.Instance.IsAuthenticated && AccountManager.Instance.ChangedLocationId == null && string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
                            {
                                await PageNavigation.NavigateAsync(new TimetablePage());
                            }
                            else
                            {
                                SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                                {
                                    await MainThread.InvokeOnMainThreadAsync(async () =>
                                    {
                                        await PageNavigation.NavigateAsync(new TimetablePage());
                                        await VerifyMainPageRefresh();
                                    });
                                });
                            }

                            // Popups are closed right away even when navigation was deferred, so
                            // they can disappear before the page appears. The same holds for every
                            // case that goes through gotoPage.
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.WorkshopHoursGroup:
                        {
                            await gotoPage<WorkshopTimeTableViewModel, WorkshopTimeTablePage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.PupilReport:
                        {
                            await gotoPage<PupilReportListViewModel, PupilReportListPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.PupilEvaluationReport:
                        {
                            await gotoPage<PupilEvaluationListViewModel, PupilEvaluationListPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.CalendarDay:
                        {
                            await gotoPage<CalendarViewModel, CalendarPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.PupilPayment:
                        {
                            await gotoPage<PupilPaymentViewModel, PupilPaymentPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.Loyalty:
                        {
                            await gotoPage<LoyaltyPointsViewModel, LoyaltyPointsPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.PupilLessonTask:
                        {
                            await gotoPage<PupilLessonTaskViewModel, PupilLessonTaskPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.TeacherHomework:
                        {
                            await gotoPage<TeacherHomeworkListViewModel, TeacherHomeworkListPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.TeacherTest:
                        {
                            await gotoPage<TeacherTestListViewModel, TeacherTestListPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.UserTasks:
                        {
                            await gotoPage<UserTaskListViewModel, UserTaskListPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.Library:
                        {
                            // Opens the library with a null resource id, a null second argument
                            // and LibraryResourceInfoAction.None, so no particular resource is
                            // preselected.
                            int? resourceInfoId = null;
                            await PageNavigation.NavigateAsync(new MyLibraryPage(resourceInfoId, null, LibraryResourceInfoAction.None));
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                    case CardListType.PupilPoint:
                        {
                            await gotoPage<PupilPointListViewModel, PupilPointListPage>();
                            if (MopupService.Instance.PopupStack.Any())
                            {
                                await MopupService.Instance.PopAllAsync(true);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Wyświetlenie określonej strony.
        /// </summary>
        /// <typeparam name="T">Typ viewmodelu.</typeparam>
        /// <typeparam name="TPage">Typ strony.</typeparam>
        private static async Task gotoPage<T, TPage>()
            where T : BasePageModel
            where TPage : Microsoft.Maui.Controls.Page
        {
            // Navigates at once only when all four conditions hold: the root page is MainPage, the
            // user is authenticated, ChangedLocationId is null, and ChangedUserId is null or
            // empty. For example, if ChangedUserId holds any non-empty value, the navigation is
            // deferred instead.
            if (PageNavigation.RootPage is MainPage && AccountManager.Instance.IsAuthenticated && AccountManager.Instance.ChangedLocationId == null && string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
            {
                await PageNavigation.NavigateAsync<T, TPage>();
            }
            else
            {
                // The deferred action is passed to SyncManager and is not awaited here. When it
                // runs, it switches to the main thread, pushes the page and then calls
                // VerifyMainPageRefresh.
                SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await PageNavigation.NavigateAsync<T, TPage>();
                        await VerifyMainPageRefresh();
                    });
                });
            }
        }

        #endregion Obsługa wiadomości push

        /// <summary>
        /// Wraps this configuration's Type and OnDefaultMessageProcess in a delegate handler, so
        /// messages of this type reach the processor above.
        /// </summary>
        public override DelegatePushNotificationHandler<DefaultPushNotificationMessage> Handler()
        {
            return new DelegatePushNotificationHandler<DefaultPushNotificationMessage>(Type, OnDefaultMessageProcess);
        }

        /// <summary>
        /// Wraps the raw notification in a DefaultPushNotificationMessage, the type the handler's
        /// processor expects.
        /// </summary>
        public override DefaultPushNotificationMessage Map(OSNotification rawNotification)
        {
            return new DefaultPushNotificationMessage(rawNotification);
        }
    }
}

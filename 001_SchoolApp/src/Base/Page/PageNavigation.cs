/*
 * Drives page navigation through the app's main NavigationPage. The generic NavigateAsync resolves
 * a view model and a page from ServiceHelper, links them, and pushes the page. The AppPageType
 * overload maps each menu entry either to one of these view model and page pairs or to a page it
 * constructs directly. For the class wall and payment entries it picks between two variants based
 * on session or account settings. A static flag stops the generic path from running twice at once,
 * and all pushes, pops and page lookups depend on whether Application.Current.MainPage is a
 * NavigationPage.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Shared.Models.App.Page;
using SchoolApp.ViewModels.Calendar;
using SchoolApp.ViewModels.Chat;
using SchoolApp.ViewModels.Course;
using SchoolApp.ViewModels.Diaries;
using SchoolApp.ViewModels.Loyalty;
using SchoolApp.ViewModels.UserTasks;
using SchoolApp.ViewModels.Workshops;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.ElectronicLibrary;
using SchoolApp.ViewModels.Meals;
using SchoolApp.ViewModels.Messages;
using SchoolApp.ViewModels.News;
using SchoolApp.ViewModels.PupilDaybook;
using SchoolApp.ViewModels.Polls;
using SchoolApp.ViewModels.Pupils;
using SchoolApp.ViewModels.PupilPayment;
using SchoolApp.ViewModels.PupilPresence;
using SchoolApp.ViewModels.PupilReport;
using SchoolApp.ViewModels.PupilPoint;
using SchoolApp.ViewModels.SchoolServices;
using SchoolApp.ViewModels.Teachers;
using SchoolApp.Pages.Course;
using SchoolApp.Pages.Diaries;
using SchoolApp.Pages.ElectronicLibrary;
using SchoolApp.Pages.Loyalty;
using SchoolApp.Pages.Meals;
using SchoolApp.Pages.Messages;
using SchoolApp.Pages.News;
using SchoolApp.Pages.PupilDaybook;
using SchoolApp.Pages.PupilPayment;
using SchoolApp.Pages.PupilPoint;
using SchoolApp.Pages.PupilPresence;
using SchoolApp.Pages.PupilReport;
using SchoolApp.Pages.SchoolServices;
using SchoolApp.Pages.Polls;
using SchoolApp.Pages.Pupils;
using SchoolApp.Pages.Teachers;
using SchoolApp.Pages.UserTasks;
using SchoolApp.Pages.Workshops;

namespace SchoolApp.Base.Page;

public static class PageNavigation
{
    /// <summary>
    /// Shared by every caller of the generic NavigateAsync, which sets and clears it. The
    /// direct-page overload and BackAsync never read it, so pages built with new in the switch
    /// bypass this guard.
    /// </summary>
    private static bool _isNavigating;
    
    /// <summary>
    /// Pops only when the stack holds at least two pages, so the root page is never removed. If
    /// MainPage is not a NavigationPage, the call does nothing.
    /// </summary>
    public static async Task BackAsync()
    {
        if (Application.Current.MainPage is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
        {
            await navigationPage.PopAsync();
        }
    }

    /// <summary>
    /// Lowest-level push used by every other navigation path. When MainPage is not a
    /// NavigationPage, the page passed in is never shown and no error is raised.
    /// </summary>
    public static async Task NavigateAsync(Microsoft.Maui.Controls.Page page)
    {
        if (Application.Current.MainPage is NavigationPage navigationPage)
        {
            await navigationPage.PushAsync(page);
        }
    }

    /// <summary>
    /// data is handed unchanged to the view model's Init. disappearingAction is attached only when
    /// the resolved page implements INavigatePage.
    /// </summary>
    public static async Task NavigateAsync<T, TPage>(object? data = default, Action? disappearingAction = null)
        where T : BasePageModel where TPage : Microsoft.Maui.Controls.Page
    {
        // Prevent multiple simultaneous navigation attempts
        if (_isNavigating) return;
        
        // A second call made while the first is still pushing returns at once instead of waiting,
        // so a double tap opens the page only once.
        try
        {
            _isNavigating = true;
            // Both the view model and the page come from the service container, so T and TPage
            // must be registered there or resolution fails into the catch below.
            var viewModel = ServiceHelper.GetService<T>();
            var page = ServiceHelper.GetService<TPage>();
            // The page is assigned before Init and WireEvents, so both can reach it through
            // CurrentPage.
            viewModel.CurrentPage = page;
            viewModel.Init(data);
            viewModel.WireEvents(page);
            // BindingContext is set last, so bindings are evaluated against a view model that Init
            // has already populated.
            page.BindingContext = viewModel;

            if (disappearingAction is not null)
            {
                // Pages that do not implement INavigatePage silently drop the action.
                if (page is INavigatePage navigatePage)
                    navigatePage.DisappearingAction = disappearingAction;
            }

            // The push is awaited inside the try, so exceptions thrown while pushing are also
            // captured, and the flag stays set until the push finishes.
            await NavigateAsync(page);
        }
        catch (Exception exception)
        {
            // Every failure is reported to Sentry and then swallowed. The caller gets a completed
            // task, and no page is shown.
            SentrySdk.CaptureException(exception);
        }
        finally
        {
            // Clearing the flag in finally means a failed attempt does not block later navigation.
            _isNavigating = false;
        }
    }

    /// <summary>
    /// Enum values with no case here fall through the switch and do nothing.
    /// </summary>
    public static async Task NavigateAsync(AppPageType pageType)
    {
        switch (pageType)
        {
            case AppPageType.Calendar:
                await NavigateAsync<CalendarViewModel, Pages.Calendar.CalendarPage>();
                break;
            
            case AppPageType.ChatUserList:
                await NavigateAsync<ChatListViewModel, Pages.Chat.ChatListPage>();
                break;
            
            case AppPageType.ClassPupil:
                await NavigateAsync<PupilClassViewModel, PupilClassPage>();
                break;
            
            case AppPageType.ClassWall:
                // Any null along this chain, or a false value, fails the == true test, so the
                // web-view variant is the default.
                if (ServiceHelper.GetService<ISession>()?.SchoolDataModel?.AppStyle?.AppConfigurationModel
                        ?.OpenClassWallInApp == true)
                {
                    // Built with new rather than resolved from the container, so no view model is
                    // wired and the _isNavigating guard is not checked.
                    await NavigateAsync(new ClassWallPage());
                }
                else
                {
                    // Fallback when the session does not enable the in-app class wall.
                    await NavigateAsync<ClassWallWebViewModel, ClassWallWebPage>();
                }

                break;
            
            case AppPageType.CourseList:
                await NavigateAsync<PupilCourseListViewModel, PupilCourseListPage>();
                break;
            
            case AppPageType.Daybook:
                await NavigateAsync<PupilDaybookViewModel, Pages.PupilDaybook.PupilDaybookPage>();
                break;
            
            case AppPageType.DisciplineDiary:
                await NavigateAsync<DisciplineDiaryListViewModel, Pages.Diaries.DisciplineDiaryListPage>();
                break;
            
            case AppPageType.Evaluation:
                await NavigateAsync<PupilEvaluationListViewModel, PupilEvaluationListPage>();
                break;
            
            case AppPageType.HomeLessons:
                await NavigateAsync<PupilLessonTaskViewModel, PupilLessonTaskPage>();
                break;
            
            case AppPageType.Loyalty:
                await NavigateAsync<LoyaltyPointsViewModel, LoyaltyPointsPage>();
                break;
            
            case AppPageType.Meal:
                await NavigateAsync<MenuPupilOverviewViewModel, MenuPupilOverviewPage>();
                break;
            
            case AppPageType.MessageInApp:
                await NavigateAsync<MessageMainListViewModel, MessageMainListPage>();
                break;
            
            case AppPageType.News:
                await NavigateAsync<NewsListViewModel, NewsListPage>();
                break;
            
            case AppPageType.PublicInformation:
                // Reuses the News view model and page pair, but passes an init model that filters
                // the list to fixed information items.
                await NavigateAsync<NewsListViewModel, NewsListPage>(new NewsInitModel
                {
                    SchoolNewsFilterType = SchoolNewsFilterType.FixedInformation
                });
                break;
            
            case AppPageType.Payment:
                // Only an explicit true for IsPaymentV2 selects the newer balance list page. A
                // missing user or missing settings leads to the older payment page.
                if (AccountManager.Instance.CurrentUser?.SchoolSettings?.PersonSettings?.IsPaymentV2 == true)
                {
                    await NavigateAsync(new Pages.PupilPayment2.PupilPaymentBalanceListPage());
                }
                else
                {
                    await NavigateAsync<PupilPaymentViewModel, PupilPaymentPage>();
                }
                break;
            
            case AppPageType.Poll:
                await NavigateAsync<PollListViewModel, PollListPage>();
                break;
            
            case AppPageType.PollPupil:
                await NavigateAsync<PollPupilListViewModel, PollPupilListPage>();
                break;
            
            case AppPageType.PollTeacher:
                await NavigateAsync<PollTeacherListViewModel, PollTeacherListPage>();
                break;
            
            case AppPageType.Presence:
                await NavigateAsync<PupilPresenceEditViewModel, PupilPresenceEditPage>();
                break;
            
            case AppPageType.StudentMark:
                await NavigateAsync<PupilMarkListViewModel, PupilMarkListPage>();
                break;
            
            case AppPageType.StudyDiary:
                await NavigateAsync<PupilDiaryListViewModel, PupilDiaryListPage>();
                break;
            
            case AppPageType.Report:
                await NavigateAsync<PupilReportListViewModel, PupilReportListPage>();
                break;
            
            case AppPageType.Point:
                await NavigateAsync<PupilPointListViewModel, PupilPointListPage>();
                break;
            
            case AppPageType.Teacher:
                await NavigateAsync<TeacherListViewModel, TeacherListPage>();
                break;
            
            case AppPageType.TeacherHomework:
                await NavigateAsync<TeacherHomeworkListViewModel, TeacherHomeworkListPage>();
                break;
            
            case AppPageType.Test:
                await NavigateAsync<PupilTestListViewModel, PupilTestListPage>();
                break;
            
            case AppPageType.TestManage:
                await NavigateAsync<TeacherTestListViewModel, TeacherTestListPage>();
                break;
            
            case AppPageType.ElectronicLibrary:
                await NavigateAsync<ElectronicLibraryViewModel, ElectronicLibraryPage>();
                break;
            
            case AppPageType.LibraryResourceInformation:
                // The library pages below are constructed directly with new. MyLibraryPage and
                // BorrowedLibraryPage receive null for their first two arguments and
                // LibraryResourceInfoAction.None.
                await NavigateAsync(new Pages.Library.LibraryPage());
                break;
            
            case AppPageType.LibraryMyList:
                await NavigateAsync(new Pages.Library.MyLibraryPage(null, null, LibraryResourceInfoAction.None));
                break;
            
            case AppPageType.LibraryLoanList:
                await NavigateAsync(new Pages.Library.BorrowedLibraryPage(null, null, LibraryResourceInfoAction.None));
                break;
            
            case AppPageType.ListConfig:
                // ListConfig opens the timetable page directly.
                await NavigateAsync(new Pages.Lessons.TimetablePage());
                break;
            
            case AppPageType.Workshops:
                await NavigateAsync(new Pages.Workshops.WorkshopSelectPage());
                break;
            
            case AppPageType.MenuPoster:
                await NavigateAsync<MenuPosterPupilOverviewViewModel, MenuPupilPosterOverviewPage>();
                break;
            
            case AppPageType.WorkshopPreview:
                await NavigateAsync<WorkshopClassViewModel, WorkshopClassPage>();
                break;
            
            case AppPageType.UserTask:
                await NavigateAsync<UserTaskListViewModel, UserTaskListPage>();
                break;
            
            case AppPageType.AdvancedPresence:
                await NavigateAsync<PupilPresenceViewModel, PupilPresencePage>();
                break;

            case AppPageType.ConcessionFood:
                await NavigateAsync<SchoolServiceListViewModel, SchoolServiceListPage>();
                break;
            
            case AppPageType.ExtracurricularsParent:
                // Parent extracurriculars open a page constructed with new, without a view model
                // from the container.
                await NavigateAsync(new ParentCourseListPage());
                break;
        }
    }

    /// <summary>
    /// Returns the top page of the navigation stack, or MainPage itself when it is not a
    /// NavigationPage.
    /// </summary>
    public static Microsoft.Maui.Controls.Page CurrentPage => Application.Current.MainPage is NavigationPage navigationPage? navigationPage.CurrentPage : Application.Current.MainPage;

    /// <summary>
    /// Returns the bottom page of the stack, or MainPage itself when it is not a NavigationPage. In
    /// that case RootPage and CurrentPage return the same page.
    /// </summary>
    public static Microsoft.Maui.Controls.Page RootPage => Application.Current.MainPage is NavigationPage navigationPage? navigationPage.RootPage : Application.Current.MainPage;
}

/*
 * A startup view model that shows staged progress messages while it saves app properties, opens
 * the cache and initializes the account, then builds the side menu container and installs it as
 * the application's main page. Initialize is the entry point and follows one of three paths. If
 * the account initializes, it goes straight to the menu. Otherwise it probes for a server and
 * either starts a session before showing the menu or shows a connection page.
 * SchoolHelper.SchoolId, read from the secure cache, is shared state: it must be set before
 * MainPageInitialization runs, because the menu layout depends on it. A deferred action held by
 * SyncManager runs once, only after the new main page is in place.
 */
using Syncfusion.SfBusyIndicator.XForms;
using System;
using System.Threading.Tasks;
using SchoolApp.Base;
using SchoolApp.Base.Models;
using SchoolApp.ViewModels;
using Xamarin.Forms;
using SchoolApp.Base.Extensions;
using FreshMvvm;
using SchoolApp.Shared.Models;
using SchoolApp.Base.Session;
using SchoolApp.Base.Models.Workshops;
using SchoolApp.Base.Login.Github;
using SchoolApp.Base.Exceptions;
using Akavache;
using SchoolApp.Base.Pages;
using SchoolApp.Base.ViewModels;
using System.Reactive.Linq;
using SchoolApp.ViewModels.Loyalty;
using SchoolApp.ViewModels.Meals;
using SchoolApp.ViewModels.PupilDaybook;
using SchoolApp.ViewModels.PupilPayment;
using SchoolApp.Shared.Models.Payments;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SchoolApp.Base.Notifications;
using SchoolApp.Base.Settings;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.PupilReport;
using SchoolApp.ViewModels.Polls;
using SchoolApp.ViewModels.Meetings;
using SchoolApp.ViewModels.Messages;
using SchoolApp.Models;
using SchoolApp.Base.Controls.Charts;
using SchoolApp.ViewModels.Chat;
using SchoolApp.ViewModels.Diaries;
using SchoolApp.ViewModels.Users;
using SchoolApp.Pages.Connection;
using SchoolApp.Base.RestService;
using SchoolApp.ViewModels.Connection;
using SchoolApp.ViewModels.Days;
using SchoolApp.ViewModels.Lessons;
using SchoolApp.ViewModels.Schools;
using SchoolApp.ViewModels.Teachers;
using SchoolApp.Base.Helpers;
using SchoolApp.ViewModels.News;
using SchoolApp.ViewModels.PupilPresence;
using SchoolApp.ViewModels.Workshops;
using SchoolApp.ViewModels.Course;
using SchoolApp.ViewModels.Pupils;
using SchoolApp.ViewModels.Calendar;

namespace SchoolApp.Pages
{
    /// <summary>
    /// Holds three bindable properties whose setters all go through SetField from BaseEntityModel.
    /// It also exposes static helpers that build or replace Application.Current.MainPage and can be
    /// called on their own.
    /// </summary>
    public class LoadingViewModel : BaseEntityModel
    {
        #region properties 
        /// <summary>
        /// Set to true when Initialize starts and back to false after whichever path it takes has
        /// finished.
        /// </summary>
        bool _IsBusy;
        public bool IsBusy
        {
            get
            {
                return _IsBusy;
            }
            set
            {
                SetField(ref _IsBusy, value);
            }
        }

        /// <summary>
        /// Stage text shown during startup: Loading first, then CacheInitialization, then
        /// MenuInitizalization. The connection path stops after Loading.
        /// </summary>
        string _Message;
        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                SetField(ref _Message, value);
            }
        }
        /// <summary>
        /// Margin exposed for binding through the same SetField pattern as the other properties.
        /// </summary>
        Thickness _ImageMargin;
        public Thickness ImageMargin
        {
            get
            {
                return _ImageMargin;
            }
            set
            {
                SetField(ref _ImageMargin, value);
            }
        }
        #endregion
        /// <summary>
        /// Runs the full startup sequence and ends by replacing Application.Current.MainPage,
        /// either with the menu container or with the connection page. Each await runs in order,
        /// because later steps read state set up by earlier ones.
        /// </summary>
        public async Task Initialize()
        {
            IsBusy = true;
            Message = Resx.ResourceStrings.Loading;

            // Writes Application.Current.Properties to storage before any cache or account work
            // starts.
            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
            // The cache must be initialized first, because the GetSecureValue calls in both
            // branches below read from it.
            await CacheManager.Instance.InitCache();
            // A true result skips the server probe, the rest client school setup and
            // SessionInitialization, and goes straight to building the menu.
            if (await AccountManager.Instance.Initialize())
            {
                Message = Resx.ResourceStrings.CacheInitialization;
                // Pupil data is cleared before the menu is built, so pupil pages start from a
                // fresh load.
                CacheManager.Instance.ClearPupilsCache();

                // If no SchoolData is stored, SchoolHelper.SchoolId keeps whatever value it
                // already had.
                SchoolData data = await CacheManager.Instance.GetSecureValue<SchoolData>(Session.SCHOOL_KEY);
                if (data != null)
                {
                    // This must happen before MainPageInitialization below, which picks the Home
                    // and School menu order from this value.
                    SchoolHelper.SchoolId = data?.ShoolID;
                }

                // Runs before IsAuthenticated is checked a few lines down, so that check sees the
                // result of this verification.
                AccountManager.Instance.VerifyAuthentication();

                Message = Resx.ResourceStrings.MenuInitizalization;
                var masterDetailPage = MainPageInitialization();
                // Called directly on this path. The other path makes the same call at the end of
                // SessionInitialization.
                await masterDetailPage.ChangeUserState(false);

                // Installing the container replaces the loading page. The deferred action below
                // runs only after this.
                Xamarin.Forms.Application.Current.MainPage = masterDetailPage;
                // The deferred action runs only when one is set and the user is authenticated. It
                // is then cleared so it cannot run again. If the user is not authenticated, it
                // stays stored for later.
                if (SyncManager.Instance.AfterInitialiazaitionAction != null && AccountManager.Instance.IsAuthenticated)
                {
                    SyncManager.Instance.AfterInitialiazaitionAction();
                    SyncManager.Instance.SetAfterInitialiazaitionAction(null);
                }
            }
            else
            {
                // When the account does not initialize, a reachable server is looked up first, and
                // the resulting state decides between the session path and the connection page.
                await RestServiceClient.GetAvailableServer();
                ServerState state = RestServiceClient.GetNetworkAndServerState();
                // Any state other than OK leads to the connection page, and no menu is built.
                if (state == ServerState.OK)
                {

                    Message = Resx.ResourceStrings.CacheInitialization;
                    CacheManager.Instance.ClearPupilsCache();

                    SchoolData data = await CacheManager.Instance.GetSecureValue<SchoolData>(Session.SCHOOL_KEY);
                    if (data != null)
                    {
                        SchoolHelper.SchoolId = data?.ShoolID;
                    }


                    // SchoolId is nullable, so the rest client is told the school only when a
                    // value is stored. With no school, it keeps its current setting.
                    if (SchoolHelper.SchoolId.HasValue)
                    {
                        FreshIOC.Container.Resolve<IRestServiceClient>().SetSchoolID(SchoolHelper.SchoolId.Value);
                    }

                    Message = Resx.ResourceStrings.MenuInitizalization;
                    var masterDetailPage = MainPageInitialization();
                    // Unlike the first branch, this path initializes an ISession before the menu
                    // container is shown.
                    await SessionInitialization(masterDetailPage);
                    Xamarin.Forms.Application.Current.MainPage = masterDetailPage;
                    // Same one-time deferred action handling as in the first branch. It happens
                    // after MainPage is set.
                    if (SyncManager.Instance.AfterInitialiazaitionAction != null && AccountManager.Instance.IsAuthenticated)
                    {
                        SyncManager.Instance.AfterInitialiazaitionAction();
                        SyncManager.Instance.SetAfterInitialiazaitionAction(null);
                    }
                }
                else
                {
                    // Replaces the loading page with the connection page, passing the failed state
                    // so the page can reflect it.
                    ConnectionPageInitialization(state);
                }
            }

            // Reached on all three paths, unless an awaited call throws.
            IsBusy = false;
        }

        /// <summary>
        /// Resolves ISession from the FreshIOC container and awaits its initialization. It then
        /// records an App Center "Anonymous access" event and calls ChangeUserState(false) on the
        /// given container. The container must already be built, for example by
        /// MainPageInitialization.
        /// </summary>
        public static async Task SessionInitialization(Base.MasterDetailNavigation.CustomMasterDetailNavigationContainer masterDetailPage)
        {
            ISession session = FreshIOC.Container.Resolve<ISession>();
            await session.Initialize();
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Anonymous access");
            await masterDetailPage.ChangeUserState(false);
        }
        /// <summary>
        /// Creates a new menu container and registers one view model per menu entry, each with its
        /// MainPageMenuItem. It marks the container initialized and returns it without installing
        /// it. Order is set on only some entries: Home and School use -2 and -1, News uses 0, and
        /// Profile and sign-in use 1000. The other entries keep the default Order.
        /// </summary>
        public static Base.MasterDetailNavigation.CustomMasterDetailNavigationContainer MainPageInitialization()
        {
            Base.MasterDetailNavigation.CustomMasterDetailNavigationContainer result = new Base.MasterDetailNavigation.CustomMasterDetailNavigationContainer();
            // Init is called before any AddCustomPage call, so every page is added to an
            // initialized container.
            result.Init("Menu");

            // Three layouts are possible. A branded app gets only Home, at -1. With SchoolId 5,
            // Home is at -2 and School at -1. With SchoolId null, 0 or negative, the lifted
            // comparison "> 0" is false, so School comes first at -2 and Home follows at -1.
            if (SchoolHelper.IsBranded)
            {
                result.AddCustomPage<HomeViewModel>(
                      new Base.MasterDetailNavigation.MainPageMenuItem()
                      {
                          Title = Resx.ResourceStrings.Main,
                          Icon = "\uf015",
                          PageType = Base.MasterDetailNavigation.PageType.MainGeneral,
                          Order = -1
                      });
            }
            else if (SchoolHelper.SchoolId > 0)
            {
                result.AddCustomPage<HomeViewModel>(
                  new Base.MasterDetailNavigation.MainPageMenuItem()
                  {
                      Title = Resx.ResourceStrings.Main,
                      Icon = "\uf015",
                      PageType = Base.MasterDetailNavigation.PageType.MainGeneral,
                      Order = -2
                  });
                result.AddCustomPage<SchoolListViewModel>(
                      new Base.MasterDetailNavigation.MainPageMenuItem()
                      {
                          Title = Resx.ResourceStrings.School,
                          Icon = "\uf015",
                          PageType = Base.MasterDetailNavigation.PageType.MainSchool,
                          Order = -1
                      });
            }
            else
            {
                result.AddCustomPage<SchoolListViewModel>(
                     new Base.MasterDetailNavigation.MainPageMenuItem()
                     {
                         Title = Resx.ResourceStrings.School,
                         Icon = "\uf015",
                         PageType = Base.MasterDetailNavigation.PageType.MainSchool,
                         Order = -2
                     });
                result.AddCustomPage<HomeViewModel>(
                      new Base.MasterDetailNavigation.MainPageMenuItem()
                      {
                          Title = Resx.ResourceStrings.Main,
                          Icon = "\uf015",
                          PageType = Base.MasterDetailNavigation.PageType.MainGeneral,
                          Order = -1
                      });
            }

            // News has Order 0, so it sorts after the -2 and -1 entries above and before the
            // Profile and sign-in entries at 1000.
            result.AddCustomPage<NewsListViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.News,
                  Icon = "\uf1ea",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  Order = 0
              });
            // From here on, entries set no Order. Each one pairs an AppMenuType with a Right
            // value.
            result.AddCustomPage<TimeTableViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Timetable,
                  Icon = "\uf133",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.TimeTable,
                  ViewRight = Right.TimeTableView,
              });
            result.AddCustomPage<PupilDaybookViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Daybook,
                  Icon = "\uf022",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.PupilDaybook,
                  ViewRight = Right.PupilDaybookView
              }
           );
            // This entry and the next one share title, icon and AppMenuType.PupilTest. They differ
            // only in view model and Right (PupilSelfTestView versus TeacherSelfTestView).
            result.AddCustomPage<PupilTestListViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Tests,
                  Icon = "\uf274",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.PupilTest,
                  ViewRight = Right.PupilSelfTestView
              }
           );

            result.AddCustomPage<TeacherTestListViewModel>(
                 new Base.MasterDetailNavigation.MainPageMenuItem()
                 {
                     Title = Resx.ResourceStrings.Tests,
                     Icon = "\uf274",
                     PageType = Base.MasterDetailNavigation.PageType.Regular,
                     AppMenuItemType = AppMenuType.PupilTest,
                     ViewRight = Right.TeacherSelfTestView
                 }
              );
            result.AddCustomPage<PupilLessonTaskViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Tasks,
                  Icon = "\uf274",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.LessonTask,
                  ViewRight = Right.PupilLessonTask
              }
           );
            // The teacher discipline diary and the pupil diary below use separate AppMenuType and
            // Right values while sharing the same icon.
            result.AddCustomPage<DisciplineDiaryListViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Diaries,
                  Icon = "\uf022",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.Diary,
                  ViewRight = Right.TeacherDisciplineDiary
              }
           );

            result.AddCustomPage<PupilDiaryListViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.PupilDiary,
                  Icon = "\uf022",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.PupilDiary,
                  ViewRight = Right.PupilDiary
              }
           );

            result.AddCustomPage<PupilPresenceViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Attendance,
                  Icon = "\uf03a",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.Presence,
                  ViewRight = Right.PresenceView
              }
           );

            result.AddCustomPage<PupilMarkListViewModel>(
               new Base.MasterDetailNavigation.MainPageMenuItem()
               {
                   Title = Resx.ResourceStrings.Encouragement,
                   Icon = "\uf559",
                   PageType = Base.MasterDetailNavigation.PageType.Regular,
                   AppMenuItemType = AppMenuType.Marks,
                   ViewRight = Right.PupilRemarks
               }
            );

            result.AddCustomPage<PupilReportListViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Reports,
                  Icon = "\uf15b",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.Report,
                  ViewRight = Right.PupilReportView
              }
           );

            result.AddCustomPage<PupilEvaluationListViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Certificates,
                  Icon = "\uf15c",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.Evaluation,
                  ViewRight = Right.PupilEvaluationView
              }
           );

            // The title comes from LocalizationHelper.WorkshopName, not from the resource strings
            // used by every other entry.
            result.AddCustomPage<WorkshopSelectViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Base.Localization.LocalizationHelper.WorkshopName,
                  Icon = "\uf073",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.Workshop,
                  ViewRight = Right.PupilWorkshopView
              }
           );
            result.AddCustomPage<PupilCourseListViewModel>(
             new Base.MasterDetailNavigation.MainPageMenuItem()
             {
                 Title = Resx.ResourceStrings.Cources,
                 Icon = "\uf02d",
                 PageType = Base.MasterDetailNavigation.PageType.Regular,
                 AppMenuItemType = AppMenuType.PupilCourse,
                 ViewRight = Right.PupilCourse
             }
          );

            result.AddCustomPage<MenuPupilOverviewViewModel>(
                new Base.MasterDetailNavigation.MainPageMenuItem()
                {
                    Title = Resx.ResourceStrings.MenuOverview,
                    Icon = "\uf2e7",
                    PageType = Base.MasterDetailNavigation.PageType.Regular,
                    AppMenuItemType = AppMenuType.MenuOverview,
                    ViewRight = Right.PupilFoodMenu
                }
             );

            // This entry and ClassWall below share AppMenuType.Class. They are told apart by their
            // Right values, PupilClassView and ClassWallView.
            result.AddCustomPage<PupilClassViewModel>(
                new Base.MasterDetailNavigation.MainPageMenuItem()
                {
                    Title = Resx.ResourceStrings.Class,
                    Icon = "\uf0c0",
                    PageType = Base.MasterDetailNavigation.PageType.Regular,
                    AppMenuItemType = AppMenuType.Class,
                    ViewRight = Right.PupilClassView
                }
             );
            result.AddCustomPage<ClassWallViewModel>(
                new Base.MasterDetailNavigation.MainPageMenuItem()
                {
                    Title = Resx.ResourceStrings.ClassWall,
                    Icon = "\uf0c0",
                    PageType = Base.MasterDetailNavigation.PageType.Regular,
                    AppMenuItemType = AppMenuType.Class,
                    ViewRight = Right.ClassWallView
                }
             );
            result.AddCustomPage<TeacherListViewModel>(
                new Base.MasterDetailNavigation.MainPageMenuItem()
                {
                    Title = Resx.ResourceStrings.Teachers,
                    Icon = "\uf51c",
                    PageType = Base.MasterDetailNavigation.PageType.Regular,
                    AppMenuItemType = AppMenuType.Teacher,
                    ViewRight = Right.TeacherView
                }
             );
            result.AddCustomPage<CalendarViewModel>(
                new Base.MasterDetailNavigation.MainPageMenuItem()
                {
                    Title = Resx.ResourceStrings.Calendar,
                    Icon = "\uf133",
                    PageType = Base.MasterDetailNavigation.PageType.Regular,
                    AppMenuItemType = AppMenuType.Calendar,
                    ViewRight = Right.PupilCalendarEventsView
                }
             );
            // Three poll entries follow with the same title, icon and AppMenuType.Polls. Only the
            // view model and the Right value (PollsView, TeacherPollsView, PupilPollsView) differ.
            result.AddCustomPage<PollListViewModel>(
                new Base.MasterDetailNavigation.MainPageMenuItem()
                {
                    Title = Resx.ResourceStrings.Polls,
                    Icon = "\uf681",
                    PageType = Base.MasterDetailNavigation.PageType.Regular,
                    AppMenuItemType = AppMenuType.Polls,
                    ViewRight = Right.PollsView
                }
             );
            result.AddCustomPage<PollTeacherListViewModel>(
                new Base.MasterDetailNavigation.MainPageMenuItem()
                {
                    Title = Resx.ResourceStrings.Polls,
                    Icon = "\uf681",
                    PageType = Base.MasterDetailNavigation.PageType.Regular,
                    AppMenuItemType = AppMenuType.Polls,
                    ViewRight = Right.TeacherPollsView
                }
             );
            result.AddCustomPage<PollPupilListViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Polls,
                  Icon = "\uf681",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.Polls,
                  ViewRight = Right.PupilPollsView
              }
           );
            result.AddCustomPage<PupilPaymentViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.PaymentSchedule,
                  Icon = "\uf07a",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.PupilPayment,
                  ViewRight = Right.PupilPaymentView
              }
           );

            result.AddCustomPage<MessageMainListViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Messages,
                  Icon = "\uf0e0",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.Messages,
                  ViewRight = Right.MessageView
              }
           );
            result.AddCustomPage<ChatListViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Chats,
                  Icon = "\uf086",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.Chat,
                  ViewRight = Right.PupilChatView
              }
           );

            result.AddCustomPage<LoyaltyPointsViewModel>(
              new Base.MasterDetailNavigation.MainPageMenuItem()
              {
                  Title = Resx.ResourceStrings.Loyalty,
                  Icon = "\uf004",
                  PageType = Base.MasterDetailNavigation.PageType.Regular,
                  AppMenuItemType = AppMenuType.Loyalty,
                  ViewRight = Right.PupilLoyaltyView
              }
           );
            // Profile and the sign-in entry below share title, icon and Order 1000. They differ in
            // PageType, Profile versus Login.
            result.AddCustomPage<UserProfileViewModel>(
                  new Base.MasterDetailNavigation.MainPageMenuItem()
                  {
                      Title = Resx.ResourceStrings.Profile,
                      Icon = "\uf007",
                      PageType = Base.MasterDetailNavigation.PageType.Profile,
                      Order = 1000
                  });

            result.AddCustomPage<UserSignInViewModel>(
            new Base.MasterDetailNavigation.MainPageMenuItem()
            {
                Title = Resx.ResourceStrings.Profile,
                Icon = "\uf007",
                PageType = Base.MasterDetailNavigation.PageType.Login,
                Order = 1000
            });

            // Set only after every page has been added, so the flag is never true on a partly
            // filled container.
            result.IsInitialized = true;

            return result;
        }

        /// <summary>
        /// Logs an App Center event, builds the connection page and its view model, and installs it
        /// as MainPage directly, without the menu container.
        /// </summary>
        public static void ConnectionPageInitialization(ServerState state)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("ConnectionPageInitialization.InternetConnectionPage");
            InternetConnectionPage page = new InternetConnectionPage();
            InternetConnectionViewModel viewModel = new InternetConnectionViewModel();
            // The state is applied before the view model is bound, so the page's first binding
            // already sees the server state.
            viewModel.SetState(state);
            page.BindingContext = viewModel;
            Xamarin.Forms.Application.Current.MainPage = page;

        }


    }

}

/*
 * Sets up the application at launch and decides which root page it shows. The constructor
 * registers the services in the FreshIOC container, applies the locale and checks the network and
 * server state. If the server is reachable it builds the master-detail menu; otherwise it shows a
 * connection page that carries the state. OnStart runs the same check again, builds the menu if
 * the constructor could not, and then starts App Center and the user session. Registration must
 * come before anything resolves a service, and the session step needs the menu container to
 * already be the main page.
 */
using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SchoolApp.Base.Session;
using FreshMvvm;
using SchoolApp.ViewModels;
using SchoolApp.RestService;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.PushNotifications;
using SchoolApp.Droid.Services;
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Base.RestService;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Push;
using Newtonsoft.Json;
using System.Net;
using System.Globalization;
using SchoolApp.Shared.Models;
using SchoolApp.Base.MasterDetailNavigation;
using SchoolApp.Pages.Connection;
using SchoolApp.ViewModels.Connection;
using SchoolApp.ViewModels.Lessons;
using SchoolApp.ViewModels.Pupils;
using SchoolApp.ViewModels.Workshops;
using SchoolApp.ViewModels.Meals;
using SchoolApp.ViewModels.Administrations;
using SchoolApp.ViewModels.Users;
using SchoolApp.ViewModels.News;
using SchoolApp.ViewModels.Messages;

namespace SchoolApp
{
	public partial class App : Application
	{
        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }

        public App()
        {
            InitializeComponent();

            // Registration comes before LoadLocale because LoadLocale resolves
            // ILocalizationService from the container.
            IOCRegistration();
            LoadLocale();

            // A timeout of zero means cached DNS entries expire at once, so host names are
            // resolved again on each lookup.
            ServicePointManager.DnsRefreshTimeout = 0;

            // The same check runs again in OnStart, so the connection page shown here can be
            // replaced by the menu once the server becomes reachable.
            var state = RestServiceClient.GetNetworkAndServerState();
            if (state == ServerState.ServerAccessible)
            {
                MainPageInitialization();
            }
            else
            {
                ConnectionPageInitialization(state);
            }
        }

        /// <summary>
        /// Maps each interface to its implementation, so later Resolve calls in this class and
        /// elsewhere get the matching service.
        /// </summary>
        private static void IOCRegistration()
        {
            //Registration and preferences
            FreshIOC.Container.Register<IClassRoomService, ClassRoomService>();
            FreshIOC.Container.Register<ISecurityService, SecurityService>();
            FreshIOC.Container.Register<IGeneralService, GeneralService>();
            FreshIOC.Container.Register<IUserService, UserService>();
            FreshIOC.Container.Register<IClassService, ClassService>();
            FreshIOC.Container.Register<ITeacherService, TeacherService>();
            FreshIOC.Container.Register<IDisciplineService, DisciplineService>();
            FreshIOC.Container.Register<IPupilService, PupilService>();
            FreshIOC.Container.Register<ITimetableService, TimetableService>();
            FreshIOC.Container.Register<ITimetableItemService, TimetableItemService>();
            FreshIOC.Container.Register<IMealService, MealService>();
            FreshIOC.Container.Register<IMenuService, MenuService>();
            FreshIOC.Container.Register<IWorkshopService, WorkshopService>();
            FreshIOC.Container.Register<IWorkshopTimetableService, WorkshopTimetableService>();
            FreshIOC.Container.Register<IParentService, ParentService>();
            FreshIOC.Container.Register<INewsService, NewsService>();
            FreshIOC.Container.Register<IMessageService, MessageService>();
            FreshIOC.Container.Register<IRestServiceClient, RestServiceClient>();
            FreshIOC.Container.Register<ISession, Session>();
            FreshIOC.Container.Register<IPushNotificationsService, PushNotificationsService>();
            FreshIOC.Container.Register<IPushNotificationMessageFactory, PushNotificationMessageFactory>();

            //Localization
            FreshIOC.Container.Register<ICurrentLocaleProvider, LocalizationService>();
            // The one LocalizationService type serves both the locale provider and the
            // localization service interfaces.
            FreshIOC.Container.Register<ILocalizationService, LocalizationService>();
        }

        /// <summary>
        /// Precondition: Application.Current.MainPage must already be a
        /// CustomMasterDetailNavigationContainer. The "as" cast gives null for any other page, and
        /// the ChangeUserState call then throws a NullReferenceException.
        /// </summary>
        public static void SessionInitialization()
        {
            // AppCenter.Configured becomes true after the first Start. Checking it attaches the
            // push handler only once, even if this method runs on every OnStart.
            if (!AppCenter.Configured)
            {
                Push.PushNotificationReceived += FreshIOC.Container.Resolve<IPushNotificationsService>().PushNotificationReceived;
            }
            // Builds the App Center secret string in the form "android=<key>;ios=<key>;" from the
            // two helper values and turns on analytics, crash reporting and push.
            AppCenter.Start("android=" + SchoolHelper.AppCenterAndroid + ";ios=" + SchoolHelper.AppCenterIOS + ";", typeof(Analytics), typeof(Crashes), typeof(Push));

            //Session init
            var session = FreshIOC.Container.Resolve<ISession>();
            session.Initialize();

            // Sign-in is tried only when the session already holds a stored user, so a first
            // launch stays signed out.
            if (session.Account.IsUserStoredInSession)
            {
                var result = session.Account.SignIn().Success;
            }

            // Refreshes the menu container for the user state set up by the sign-in above.
            var mp = Xamarin.Forms.Application.Current.MainPage as CustomMasterDetailNavigationContainer;
            mp.ChangeUserState();
        }

        /// <summary>
        /// Every page is added with its menu item before FilterMenu and Init run. The container is
        /// assigned as MainPage only at the end, after it is fully set up.
        /// </summary>
        public static void MainPageInitialization()
        {
            var customMasterDetailNavigationContainer = new CustomMasterDetailNavigationContainer();
            customMasterDetailNavigationContainer.AddCustomPage<HomeViewModel>(new MainPageMenuItem { Title = "Головна", Icon = "Home", PageType = PageType.Main });
            customMasterDetailNavigationContainer.AddCustomPage<NewsListViewModel>(new MainPageMenuItem { Title = "Новини", Icon = "News", PageType = PageType.Regular });
            // Items that set ViewRight carry a Right value; the Home, News, Profile and Login
            // items set none.
            customMasterDetailNavigationContainer.AddCustomPage<TimeTableViewModel>(new MainPageMenuItem { Title = "Розклад", Icon = "Calendar", PageType = PageType.Regular, ViewRight = Right.TimeTable });
            customMasterDetailNavigationContainer.AddCustomPage<WorkshopTimeTableViewModel>(new MainPageMenuItem { Title = "Гуртки", Icon = "Schedule", PageType = PageType.Regular, ViewRight = Right.TimeTable });
            customMasterDetailNavigationContainer.AddCustomPage<MenuEditViewModel>(new MainPageMenuItem { Title = "Створення Меню", Icon = "Dining_Room", PageType = PageType.Regular, ViewRight = Right.MenuEdit});
            customMasterDetailNavigationContainer.AddCustomPage<MenuPupilOverviewViewModel>(new MainPageMenuItem { Title = "Огляд Меню", Icon = "Dining_Room", PageType = PageType.Regular, ViewRight = Right.MenuPupilOverview});
            customMasterDetailNavigationContainer.AddCustomPage<PupilClassViewModel>(new MainPageMenuItem { Title = "Клас", Icon = "Classroom", PageType = PageType.Regular, ViewRight = Right.PupilManagement});
            customMasterDetailNavigationContainer.AddCustomPage<AdministrationViewModel>(new MainPageMenuItem { Title = "Налаштування", Icon = "Calendar", PageType = PageType.Regular, ViewRight = Right.TimeTableEdit});
            customMasterDetailNavigationContainer.AddCustomPage<UserListViewModel>(new MainPageMenuItem { Title = "Користувачі", Icon = "User_Account", PageType = PageType.Regular, ViewRight = Right.UserManagement });
            customMasterDetailNavigationContainer.AddCustomPage<MessageMainListViewModel>(new MainPageMenuItem { Title = "Повідомлення", Icon = "Group_Message", PageType = PageType.Regular, ViewRight = Right.MessengerAccess });

            // The Profile and Login items share a title and icon but differ in PageType.
            customMasterDetailNavigationContainer.AddCustomPage<UserProfileViewModel>(new MainPageMenuItem { Title = "Профіль", Icon = "Account", PageType = PageType.Profile });
            customMasterDetailNavigationContainer.AddCustomPage<UserSignInViewModel>(new MainPageMenuItem { Title = "Профіль", Icon = "Account", PageType = PageType.Login });

            customMasterDetailNavigationContainer.FilterMenu();
            customMasterDetailNavigationContainer.Init("Меню");
            Xamarin.Forms.Application.Current.MainPage = customMasterDetailNavigationContainer;
        }

        /// <summary>
        /// The view model is created and bound to the page by hand, and the server state is passed
        /// in so the page can reflect it.
        /// </summary>
        public static void ConnectionPageInitialization(ServerState state)
        {
            var page = new InternetConnectionPage();
            var vm = new InternetConnectionViewModel();
            vm.SetState(state);
            page.BindingContext = vm;
            Xamarin.Forms.Application.Current.MainPage = page;
        }

        /// <summary>
        /// Takes the current culture from the localization service, makes Monday the first day of
        /// the week, and applies the changed culture through SetLocale.
        /// </summary>
        private void LoadLocale()
        {
            var localizationService = FreshIOC.Container.Resolve<ILocalizationService>();

            var ci = localizationService.GetCurrentCultureInfo();
            ci.DateTimeFormat.FirstDayOfWeek = DayOfWeek.Monday;
            localizationService.SetLocale(ci);
        }

        /// <summary>
        /// Runs after the constructor. The main page is rebuilt only when it is not already the
        /// menu container, which avoids a second menu when the constructor built one.
        /// SessionInitialization then runs with the cast it needs satisfied.
        /// </summary>
        protected async override void OnStart()
        {
            if (RestServiceClient.GetNetworkAndServerState() == ServerState.ServerAccessible)
            {
                if (!(MainPage is CustomMasterDetailNavigationContainer))
                {
                    MainPageInitialization();
                }
                SessionInitialization();
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}

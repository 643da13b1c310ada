/*
 * The constructor clears the shared account and sync managers and the web view cache, then applies
 * stored properties, locale and time zone, starts push notification setup and shows a loading page
 * inside a navigation page. The lifecycle overrides keep the static IsForeground flag current and
 * reset the iOS notification number. They also shut the cache down on sleep and rebuild it on
 * resume. The static stopwatch is started on sleep and read on resume, so a breadcrumb records
 * time spent in the background. The screen, status bar and safe-area properties are only stored
 * here; this class never assigns them.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.PushNotifications;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using System.Globalization;
using SchoolApp.Resx;
using Sentry;
using SchoolApp.Synchronization;
using SchoolApp.Base.Properties;
using OneSignalSDK.DotNet;
using OneSignalSDK.DotNet.Core.Debug;
using SchoolApp.Base.Services;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Devices;
using System.Net;
using SchoolApp.Pages;
using Syncfusion.Licensing;
using System.Reactive.Linq;

namespace SchoolApp
{
    public partial class App : Application
    {
        /// <summary>
        /// Started in OnSleep and stopped in OnResume but never reset, so Elapsed adds up across
        /// every background period since launch.
        /// </summary>
        private static System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
        private static Thickness safeArea = new Thickness();

        public static int ScreenHeight { get; set; }

        public static int ScreenWidth { get; set; }

        public static double StatusBarHeight { get; set; }

        public static Thickness SafeArea
        {
            get { return safeArea; }
            set { safeArea = value; }
        }

        public static bool IsForeground { get; set; }

        public static string AppVersion { get; set; }

        public static string LocalDocumentsPath { get; set; }

        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            // These managers are singletons that can outlive an App instance, so their state is
            // cleared before anything below reads it.
            AccountManager.Instance.ClearManager();
            AccountManager.Instance.MessagingCenterUnSubscribe();
            SyncManager.Instance.ClearManager();

            InitializeComponent();

            ServiceHelper.GetService<IFileService>().ClearWebViewCache();

            SynchronizeXamarinProperties();
            LoadLocale();
            LoadTimeZone();
            LoadOneSignal();

            // int.MaxValue lifts the per-host limit on concurrent connections for clients that go
            // through ServicePointManager.
            ServicePointManager.DefaultConnectionLimit = int.MaxValue;

            MainPage = new NavigationPage(new LoadingPage());
        }

        private void SynchronizeXamarinProperties()
        {
            PropertiesHelper helper = new PropertiesHelper();
            helper.SynchronizeXamarinProperties();
        }

        private void LoadLocale()
        {
            ILocalizationService locale = ServiceHelper.GetService<ILocalizationService>();

            // When no locale is stored, the default is written back, so later reads of LOCALE_KEY
            // always find a value.
            var cultureCode = SchoolHelper.DefaultLocale;
            if (Preferences.Default.ContainsKey(AccountManager.LOCALE_KEY))
            {
                cultureCode = Preferences.Default.Get<string>(AccountManager.LOCALE_KEY, SchoolHelper.DefaultLocale);
            }
            else
            {
                Preferences.Set(AccountManager.LOCALE_KEY, cultureCode);
            }

            CultureInfo culture = new CultureInfo(cultureCode);
            // Overrides the culture's own first day of week, so every culture starts weeks on
            // Monday.
            culture.DateTimeFormat.FirstDayOfWeek = DayOfWeek.Monday;
            // The resource strings and the localization service get the same culture object, so
            // both format alike.
            ResourceStrings.Culture = culture;
            locale.SetLocale(culture);
        }

        private void LoadTimeZone()
        {
            // The default time zone is written only when none is stored; a chosen one is kept.
            if (!Preferences.Default.ContainsKey(AccountManager.TIMEZONE_KEY))
            {
                TimeZoneModel timeZoneModel = ServiceHelper.GetService<ITimeZoneService>().GetDefaultTimeZone();

                if (timeZoneModel != null)
                {
                    Preferences.Set(AccountManager.TIMEZONE_KEY, timeZoneModel.Id);
                }
            }
        }

        /// <summary>
        /// Being async void, the constructor does not wait for this method, and its exceptions
        /// cannot reach the caller; the ids are read only after the permission request finishes.
        /// </summary>
        private async void LoadOneSignal()
        {
            IPushNotificationsService pushNotificationsService = ServiceHelper.GetService<IPushNotificationsService>();
            var configuration = PushNotificationsServiceConfiguration.Default;
            pushNotificationsService.Configure(configuration);
            pushNotificationsService.InitOneSignal();

            OneSignal.Debug.LogLevel = LogLevel.VERBOSE;
            OneSignal.Debug.AlertLevel = LogLevel.NONE;
            OneSignal.Initialize(SchoolHelper.OneSignalAppID);
            await OneSignal.Notifications.RequestPermissionAsync(true);
            IdsAvailable(OneSignal.User.PushSubscription.Id, OneSignal.User.PushSubscription.Token);
        }

        /// <summary>
        /// Stores the OneSignal push subscription id and push token in the session.
        /// </summary>
        /// <param name="userID">The push subscription id assigned by OneSignal.</param>
        /// <param name="pushToken">The push token of the device.</param>
        private void IdsAvailable(string userID, string pushToken)
        {
            ISession session = ServiceHelper.GetService<ISession>();
            session.OneSignal.UserID = userID;
            session.OneSignal.PushToken = pushToken;
        }

        protected override void OnStart()
        {
            IsForeground = true;
            if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                // The null-conditional skips the reset if no notification service is registered.
                ServiceHelper.GetService<INotificationService>()?.ResetNotificationNumber();
            }
        }

        protected override void OnSleep()
        {
            IsForeground = false;
            // Starts timing the background period that OnResume reports in its breadcrumb.
            stopWatch?.Start();
            // Pupil data is dropped before the cache shuts down; OnResume rebuilds the cache with
            // ReInitCache.
            CacheManager.Instance?.ClearPupilsCache();
            CacheManager.Instance?.Shutdown();
        }

        protected override async void OnResume()
        {
            IsForeground = true;
            try
            {
                // Elapsed is read before Stop, so the breadcrumb holds the total minutes the
                // stopwatch has run, for example "12.5".
                SentrySdk.AddBreadcrumb("OnResume", "Event", "Custom", new Dictionary<string, string>() { { "Time", stopWatch?.Elapsed.TotalMinutes.ToString() ?? "-" } });
                stopWatch?.Stop();
                CacheManager.Instance.ReInitCache();
                try
                {
                    // A failed key read is captured on its own so the rest of the resume steps
                    // still run.
                    await CacheManager.Instance.Cache.Value.GetAllKeys();
                }
                catch (Exception ex)
                {
                    SentrySdk.CaptureException(ex);
                }
                // A changed location with no changed user flags the main page for a refresh after
                // sync initialization.
                if (AccountManager.Instance.ChangedLocationId != null && string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
                {
                    SyncManager.Instance.AfterInitialiazaitionActionRequireMainPageRefresh = true;
                }
                AccountManager.Instance.VerifyAuthentication();
                // Notification counts are refreshed only when sync reports being online and
                // authenticated after the check above.
                if (SyncManager.Instance.IsOnlineAndAuthenticated)
                {
                    ServiceHelper.GetService<ISession>().UpdateNotificationNumbers(false, ConnectionMissingAction.InternetConnectionPage);
                }
                if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
                {
                    ServiceHelper.GetService<INotificationService>()?.ResetNotificationNumber();
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }
    }
}

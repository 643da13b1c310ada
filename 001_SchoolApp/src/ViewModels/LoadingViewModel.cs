/*
 * Drives the startup screen: it shows progress text while the cache, account and session are
 * prepared, then decides where the app goes. When AccountManager.Initialize returns true, the
 * school ID is restored from secure cache, a server is picked and the school session is set up.
 * The user is then verified or authenticated, and MainPage becomes the root. Otherwise, if the
 * server state is Ok, an anonymous session starts and the Show* callbacks tell the view which
 * login or school-choice controls to reveal. Any other server state replaces the root with the
 * connection page.
 */
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.Connection;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Connection;
using System.Windows.Input;
using SchoolApp.Base.Helpers;
using SchoolApp.Base;
using Sentry;
using SchoolApp.RestService;

namespace SchoolApp.ViewModels
{
    public class LoadingViewModel : BasePageModel
    {
		private string _Message;
		private Thickness _ImageMargin;
		private double _ImageSize;
        private string _SchoolName;
        /// <summary>
        /// Callbacks set by the view; each is invoked with ?. so an unset one is skipped.
        /// ShowSchoolButton receives true when no school ID is known.
        /// </summary>
        public Action ShowLoginButtons;
        public Action<bool> ShowSchoolButton;
        public Action ShowSchoolPopup;

        public string Message
		{
			get { return _Message; }
			set
			{
				_Message = value;
				RaisePropertyChanged(nameof(Message));
			}
		}

		public Thickness ImageMargin
		{
			get { return _ImageMargin; }
			set
			{
				_ImageMargin = value;
				RaisePropertyChanged(nameof(ImageMargin));
			}
		}
		public double ImageSize
		{
			get { return _ImageSize; }
			set
			{
				_ImageSize = value;
				RaisePropertyChanged(nameof(ImageSize));
			}
		}
        public string SchoolName
        {
            get { return _SchoolName; }
            set
            {
                _SchoolName = value;
                RaisePropertyChanged(nameof(SchoolName));
            }
        }
        /// <summary>
        /// Filled by the GetSchools callback in Initialize; a null schools list leaves it
        /// unchanged.
        /// </summary>
        public List<SchoolModel> SchoolModels { get; set; }

		/// <summary>
		/// IsBusy is true for the whole run and is set back to false only at the end, after the
		/// root page may already have been replaced.
		/// </summary>
		public async Task Initialize()
		{
			IsBusy = true;
			Message = ResourceStrings.Loading;
			await CacheManager.Instance.InitCache();
			if (await AccountManager.Instance.Initialize())
			{
                Message = ResourceStrings.CacheInitialization;
                CacheManager.Instance.ClearPupilsCache();
                // The school saved under Session.SCHOOL_KEY sets SchoolHelper.SchoolId; when
                // nothing is stored, the ID keeps whatever value it already had.
                var school = await CacheManager.Instance.GetSecureValue<SchoolData>(Session.SCHOOL_KEY);
                if(school != null)
                {
                    SchoolHelper.SchoolId = school?.ShoolID;
                }
                Message = ResourceStrings.MenuInitizalization;
                await RestServiceClient.GetAvailableServerAsync();
                await ServiceHelper.GetService<ISession>().InitializeSchool(initialize: true);
                // A user who already has an AppModel is only verified, and that call is not
                // awaited; any other user is authenticated and awaited before the main page is
                // shown.
                if(AccountManager.Instance.CurrentUser?.AppModel != null)
                {
                    AccountManager.Instance.VerifyAuthentication();
                }
                else
                {
                    await AccountManager.Instance.AuthenticateUserNow();
                }
                Application.Current.MainPage = new NavigationPage(new MainPage());
                // The pending post-start action runs at most once, and only if the user ended up
                // authenticated. It is cleared right after so it is not repeated.
                if (SyncManager.Instance.AfterInitialiazaitionAction != null && AccountManager.Instance.IsAuthenticated)
                {
                    SyncManager.Instance.AfterInitialiazaitionAction.Invoke();
                    SyncManager.Instance.SetAfterInitialiazaitionAction(null);
                }
            }
            else
            {
                await RestServiceClient.GetAvailableServerAsync();
                // Only ServerState.Ok leads to the anonymous flow; any other state is handed to
                // the connection page.
                var state = RestServiceClient.GetNetworkAndServerState();
                if(state == ServerState.Ok)
                {
                    Message = ResourceStrings.CacheInitialization;
                    CacheManager.Instance.ClearPupilsCache();
                    var school = await CacheManager.Instance.GetSecureValue<SchoolData>(Session.SCHOOL_KEY);
                    if (school != null)
                    {
                        SchoolHelper.SchoolId = school?.ShoolID;
                    }
                    if(SchoolHelper.SchoolId.HasValue)
                    {
                        // In this branch the stored school ID is pushed to the REST client before
                        // the anonymous session starts.
                        ServiceHelper.GetService<IRestServiceClient>()!.SetSchoolID(SchoolHelper.SchoolId.Value);
                    }
                    Message = ResourceStrings.MenuInitizalization;
                    await SessionInitialization();
                    // Login buttons are revealed only once a school ID is known.
                    if(SchoolHelper.SchoolId.HasValue)
                    {
                        ShowLoginButtons?.Invoke();
                    }
                   
                   
                    // Branded builds skip the school list, so SchoolModels stays as it was and
                    // ShowSchoolButton is never called here.
                    if(!SchoolHelper.IsBranded)
                    {
                        await ServiceHelper.GetService<IAppService>().GetSchools(async (List<SchoolModel> schools) => 
                        {
                           
                            if(schools != null)
                            {
                                SchoolModels = schools;

                            }
                            // Runs even when schools is null, so the button state is still
                            // updated; for example, with no SchoolId it receives true.
                            ShowSchoolButton?.Invoke(!SchoolHelper.SchoolId.HasValue);
                        });
                        if(school != null)
                        {
                             SchoolName = school.Name;
                        }
                    }
                   
                }
                else
                {
                    ConnectionPageInitialization(state);
                }

            }
            IsBusy = false;
		}

        /// <summary>
        /// Starts an anonymous session in a fixed order: Initialize, then InitializeSchool, then a
        /// Sentry breadcrumb.
        /// </summary>
        public static async Task SessionInitialization()
        {
            var session = ServiceHelper.GetService<ISession>();
            await session.Initialize();
            await session.InitializeSchool(initialize: true);
            SentrySdk.AddBreadcrumb("Anonymous access", "Event", "Custom");
        }

	
		/// <summary>
		/// Replaces the whole root with the connection page. The state is given to its view model
		/// before that model becomes the BindingContext.
		/// </summary>
		public static void ConnectionPageInitialization(ServerState state)
		{
            SentrySdk.AddBreadcrumb("ConnectionPageInitialization.InternetConnectionPage", "Event", "Custom");
            var page = new InternetConnectionPage();
            var page_model = new InternetConnectionViewModel();
            page_model.SetState(state);
            page.BindingContext = page_model;
            Application.Current.MainPage = page;
        }

        /// <summary>
        /// Each read of this property and of the sign-in command properties builds a new Command.
        /// Exceptions from the ShowSchoolPopup callback are reported to Sentry instead of
        /// propagating.
        /// </summary>
        public ICommand ShowSchoolPopupCommand
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        ShowSchoolPopup?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        SentrySdk.CaptureException(ex);
                    }
                });
            }
        }

        public ICommand SignInWithGoogleCommand
        {
            get
            {
                return new Command(OnSignInWithGoogle);
            }
        }

        public ICommand SignInWithMicrosoftCommand
        {
            get
            {
                return new Command(OnSignInWithMicrosoft);
            }
        }

        public ICommand SignInWithAppleCommand
        {
            get
            {
                return new Command(OnSignInWithApple);
            }
        }

        public ICommand SignInCommand
        {
            get
            {
                return new Command(OnSignIn);
            }
        }

        private async void OnSignInWithGoogle()
        {
            await DoSignIn("Google");
        }

        private async void OnSignInWithMicrosoft()
        {
            await DoSignIn("Microsoft");
        }

        private async void OnSignInWithApple()
        {
            await DoSignIn("Apple");
        }

        /// <summary>
        /// The busy helper is disposed as soon as the external login returns, so the busy state
        /// ends before any error popup opens. A failed result with a null Message shows nothing.
        /// </summary>
        private async Task DoSignIn(string scheme)
        {
            ExecuteResult executeResult;
            using (new BusyViewModelHelper())
            {
                executeResult = await AccountManager.Instance.ExternalLoginUser(scheme);
            }
            if (!executeResult.Success && executeResult.Message != null)
            {
                await PopupPageNavigation.NavigateAsync<InformationPopupPage>(new InformationPopupPage(new InformationViewModel(ResourceStrings.Error, executeResult.Message, true)));
            }
        }

        /// <summary>
        /// Navigation failures are reported to Sentry and otherwise ignored.
        /// </summary>
        private async void OnSignIn()
        {
            try
            {
                await Base.Page.PageNavigation.NavigateAsync<ViewModels.Users.UserSignInViewModel, Pages.Users.UserSignInPage>();
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }
    }
}

/*
 * Shows why the backend cannot be reached and lets the user retry. Init reads the ServerState from
 * an InternetConnectionModel, and SetState replaces it later; both turn the state into a localized
 * message through SetDescription. The refresh command checks the network and server again. On
 * Success it either restarts startup, when this page is the app root, or navigates back, when the
 * main page is the navigation root. Any other state only refreshes the message.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using SchoolApp.Base;
using SchoolApp.Base.Page;
using Sentry;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Helpers;
using SchoolApp.Synchronization;
using SchoolApp.Base.Session;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.Connection;

namespace SchoolApp.ViewModels.Connection
{
    public class InternetConnectionViewModel : BasePageModel
    {
        /// <summary>
        /// Latest known state. Only InternetConnectionMising selects the connection message; every
        /// other value, Success included, selects the maintenance message.
        /// </summary>
        ServerState _State;
        string _Description;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; RaisePropertyChanged("Description"); }
        }
        bool isRefreshing;

        public override void Init(object initData)
        {
            base.Init(initData);
            // initData must be an InternetConnectionModel; any other object leaves data null, and
            // the next line then throws NullReferenceException.
            InternetConnectionModel data = initData as InternetConnectionModel;
            _State = data.ServerState;
            SetDescription();
        }

        public void SetState(ServerState state)
        {
            _State = state;
            SetDescription();
        }

        public ICommand RefreshCommand
        {
            // A new Command is built on every get, so overlapping runs are held off by the
            // isRefreshing flag rather than by the command.
            get { return new Command(OnRefresh); }
        }

        private void OnRefresh()
        {
            // Drops taps that arrive while an earlier refresh is still running.
            if(isRefreshing)
            {
                return;
            }

            using (new BusyHelper(this, ""))
            {
                isRefreshing = true;
                // The returned state replaces _State, so a later SetDescription reflects the
                // result of this check.
                _State = RestServiceClient.GetNetworkAndServerState();
                if (_State == ServerState.Success)
                {
                    // When this page is the app root, startup never finished. So the school ID is
                    // restored from the secure cache, the session is started again and the loading
                    // page takes the start up from there.
                    if(Application.Current.MainPage is InternetConnectionPage)
                    {
                        // The startup work is queued to the main thread and not awaited, so
                        // OnRefresh clears isRefreshing before the session has started.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            SchoolData data = await CacheManager.Instance.GetSecureValue<SchoolData>(Session.SCHOOL_KEY);
                            if(data != null)
                            {
                                SchoolHelper.SchoolId = data?.ShoolID;
                            }
                            // When no school ID was cached, the REST client keeps whatever school
                            // ID it already had.
                            if (SchoolHelper.SchoolId.HasValue)
                            {
                                ServiceHelper.GetService<IRestServiceClient>().SetSchoolID((int)SchoolHelper.SchoolId);
                            }
                            await LoadingViewModel.SessionInitialization();
                            Application.Current.MainPage = new NavigationPage(new Pages.LoadingPage());
                        });
                    }
                    else if(PageNavigation.RootPage is MainPage)
                    {
                        // The try covers only the queuing of the navigation; BackAsync itself runs
                        // later on the main thread, outside this block.
                        try
                        {
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                await PageNavigation.BackAsync();
                            });
                        }
                        catch (Exception ex)
                        {
                            // Sends the exception to Sentry, with the type name of the current
                            // page attached as an extra.
                            SentrySdk.ConfigureScope(scope =>
                            {
                                scope.SetExtra("NavigationPage", PageNavigation.CurrentPage.GetType().Name);
                                SentrySdk.CaptureException(ex);
                            });
                        }
                    }
                }
                else
                {
                    // Any state other than Success keeps the user on this page and updates the
                    // text for the new state.
                    SetDescription();
                }

                isRefreshing = false;
            }
        }

        /// <summary>
        /// Setting Description raises PropertyChanged, so the bound text updates as soon as the
        /// state changes.
        /// </summary>
        private void SetDescription()
        {
            if (_State == ServerState.InternetConnectionMising)
            {
                Description = Resx.ResourceStrings.SlowOrNoInternetConnectionCheckYourSettings;
            }
            else
            {
                Description = Resx.ResourceStrings.ServerIsTemporarilyUnavailableDueToScheduledMaintenancePleaseTryAgainLater;
            }
        }
    }
}

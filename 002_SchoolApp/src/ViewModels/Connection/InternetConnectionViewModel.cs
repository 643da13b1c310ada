/*
 * Drives the page shown when the network or the server can't be reached. Init takes the
 * ServerState from an InternetConnectionModel and sets the message. The refresh command re-checks
 * the state on a background thread. Once the state is OK, it either starts the app's main page and
 * session or pops this page off the master-detail navigation stack; any other state only refreshes
 * the message. UI changes made from the background work are posted to the main thread.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.Connection;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Connection
{
    public class InternetConnectionViewModel : BasePageModel
    {
        private ServerState _State;
        private string _Description;

        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                RaisePropertyChanged("Description");
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            var config = initData as InternetConnectionModel;

            _State = config.ServerState;
            setDescription();
        }

        /// <summary>
        /// Lets a caller update a page that is already shown without going through Init again.
        /// </summary>
        public void SetState(ServerState state)
        {
            _State = state;
            setDescription();
        }

        public ICommand RefreshCommand
        {
            get { return new Command(OnRefresh); }
        }

        /// <summary>
        /// Blocks overlapping refreshes from repeated taps. It is cleared only at the end of the
        /// background work.
        /// </summary>
        private bool isRefreshing = false;
        private async void OnRefresh()
        {
            if (isRefreshing)
                return;

            IsBusy = true;
            isRefreshing = true;
            await Task.Run(() =>
           {
               _State = RestServiceClient.GetNetworkAndServerState();

               // When this page is the app's main page, the main page and the session are
               // initialized. Otherwise the page is popped from the master-detail Detail
               // navigation stack.
               if (_State == ServerState.OK)
               {
                   //Call MainPage initialization callback
                   if (Application.Current.MainPage is InternetConnectionPage)
                   {
                       Device.BeginInvokeOnMainThread(() =>
                       {
                           //Main Page Initialization
                           App.MainPageInitialization();

                           //Session Initialization
                           App.SessionInitialization();
                       });
                   }
                   else
                   {
                       //Close popup
                       SchoolApp.Base.MasterDetailNavigation.CustomMasterDetailNavigationContainer masterPage;
                       if ((masterPage = Application.Current.MainPage as SchoolApp.Base.MasterDetailNavigation.CustomMasterDetailNavigationContainer) != null)
                       {
                           Device.BeginInvokeOnMainThread(async () =>
                           {
                               await (masterPage.Detail as NavigationPage).PopAsync();
                           });
                       }
                   }
               }
               else
                   Device.BeginInvokeOnMainThread(setDescription);

               Device.BeginInvokeOnMainThread(() => IsBusy = false);
               isRefreshing = false;
           });
        }

        /// <summary>
        /// Only InternetConnectionMising gets the connection message. Every other state, OK
        /// included, shows the server-maintenance message.
        /// </summary>
        private void setDescription()
        {
            if (_State == ServerState.InternetConnectionMising)
            {
                Description = "Повільне або відсутнє підключення до Інтернету. Перевірте свої налаштування.";
            }
            else
            {
                Description = "Сервер тимчасово недоступний через планове технічне обслуговування. Спробуйте ще раз пізніше.";
            }
        }
    }

    public class InternetConnectionModel
    {
        public ServerState ServerState { get; set; }
    }
}

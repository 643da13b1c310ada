/*
 * Wraps the base exchange service so that each Get, Post and PostAsParams first checks that the
 * device is online and the server answers. When the check passes, the call is forwarded with a
 * retry count of 3. When it fails, a connection page is pushed on the UI thread and the call
 * returns at once with an ExchangeResult holding default(T), nulls and an empty cookie list,
 * without contacting the server. The check blocks the calling thread for up to the reachability
 * timeout.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;

using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

using SchoolApp.Base.Exchange;
using SchoolApp.Base.Localization;
using SchoolApp.Base.MasterDetailNavigation;
using SchoolApp.Pages.Connection;
using SchoolApp.ViewModels.Connection;

using Xamarin.Forms;

namespace SchoolApp.Base.RestService
{
    public class RestServiceClient : FormsAuthenticationExchangeService, IRestServiceClient
    {
        /// <summary>
        /// This URL serves both as the base address and, through GetNetworkAndServerState, as the
        /// host and port probed for reachability.
        /// </summary>
        private static string RestServerURL = "https://schoolapp-server.example";
        public RestServiceClient(
            ICurrentLocaleProvider localeProvider
            )
            : base(localeProvider, RestServerURL)
        {
        }

        public override Task<ExchangeResult<T>> Get<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, CultureInfo requestedCulture = null, int maxRetries = 3)
        {
            try
            {
                if (VerifyConnection() == true)
                {
                    // Passes 3 whatever maxRetries the caller gave.
                    return base.Get<T>(resource, data, timeoutOverride, requestedCulture, 3);
                }
                else
                {
                    return Task.FromResult(new ExchangeResult<T>(default(T), null, null, new System.Collections.Generic.List<Cookie>(), null));
                }
            }
            catch (Exception ex)
            {
                // Only exceptions thrown while starting the call land here, since the task is
                // returned without being awaited. The handler breaks into an attached debugger and
                // then rethrows.
                if (System.Diagnostics.Debugger.IsAttached && ex != null)
                {
                    System.Diagnostics.Debugger.Break();
                }
                throw;
            }
        }

        public override Task<ExchangeResult<T>> Post<T>(string resource, object data, TimeSpan? timeoutOverride, CultureInfo requestedCulture = null, int maxRetries = 3)
        {
            try
            {
                if (VerifyConnection() == true)
                {
                    return base.Post<T>(resource, data, timeoutOverride, requestedCulture, 3);
                }
                else
                {
                    return Task.FromResult(new ExchangeResult<T>(default(T), null, null, new System.Collections.Generic.List<Cookie>(), null));
                }
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached && ex != null)
                {
                    System.Diagnostics.Debugger.Break();
                }
                throw;
            }
        }

        public override Task<ExchangeResult<T>> PostAsParams<T>(string resource, object data, TimeSpan? timeoutOverride = null, CultureInfo requestedCulture = null, int maxRetries = 3)
        {
            try
            {
                if (VerifyConnection() == true)
                {
                    return base.PostAsParams<T>(resource, data, timeoutOverride, requestedCulture, 3);
                }
                else
                {
                    return Task.FromResult(new ExchangeResult<T>(default(T), null, null, new System.Collections.Generic.List<Cookie>(), null));
                }
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached && ex != null)
                {
                    System.Diagnostics.Debugger.Break();
                }
                throw;
            }
        }

        private bool VerifyConnection()
        {
            bool connected = false;
            ServerState state = GetNetworkAndServerState();
            // Any state other than OK, whether missing internet or server not running, counts as
            // not connected.
            if (state != ServerState.OK)
            {

                // The page is pushed on the main thread without waiting, so the caller gets false
                // before the page appears, and every failed request pushes its own page.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    CustomMasterDetailNavigationContainer mainPageNavigationContainer = (Application.Current.MainPage as CustomMasterDetailNavigationContainer);
                    // When the main page is not a master-detail container, nothing is shown, but
                    // the request still fails.
                    if (mainPageNavigationContainer != null)
                    {
                        InternetConnectionPage page = new InternetConnectionPage();
                        InternetConnectionViewModel viewModel = new InternetConnectionViewModel();
                        viewModel.SetState(state);
                        page.BindingContext = viewModel;
                        ((NavigationPage)mainPageNavigationContainer.Detail).PushAsync(page);
                    }
                });
            }
            else
            {
                connected = true;
            }
            return connected;
        }

        public static ServerState GetNetworkAndServerState()
        {
            // The state starts as OK, so on platforms where CrossConnectivity is not supported
            // every request goes ahead.
            ServerState state = ServerState.OK;
            // Runs the async check on the thread pool and blocks on Wait, so this method does not
            // return until the check finishes.
            Task.Run(async () =>
            {
                if (CrossConnectivity.IsSupported)
                {
                    var connectivity = CrossConnectivity.Current;
                    if (!connectivity.IsConnected)
                    {
                        state = ServerState.InternetConnectionMising;
                    }
                    else
                    {
                        var uri = new Uri(RestServerURL);
                        // Probes the host and port of the URL with a 10000 ms timeout; for an
                        // https address without an explicit port, Uri.Port is 443.
                        bool remoteReachable = await connectivity.IsRemoteReachable(uri.Host, uri.Port, 10000);
                        state = remoteReachable ? ServerState.OK : ServerState.ServerNotRunning;
                    }
                }
            }).Wait();
            return state;
        }
    }
}

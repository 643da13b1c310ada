/*
 * HTTP client for the school portal that checks connectivity before each request and manages which
 * server address is used. Get, Post and PostAsParams first call VerifyConnection, which on a
 * missing connection posts UI feedback to the main thread and makes the call return an empty
 * result. GetAvailableServerAsync picks the server address from a fixed list by probing an
 * availability endpoint, and the static URL helpers build links against that address. The browser
 * and launcher helpers open links, logging failures to Sentry instead of throwing.
 */
using System.Diagnostics;
using System.Net;
using Microsoft.Maui.ApplicationModel;
using SchoolApp.Pages.AppMain;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels.Connection;
using SchoolApp.Synchronization;
using System.Text;
using SchoolApp.Pages.Connection;
using SchoolApp.Base.Page;
using SchoolApp.Base.Helpers;
using Sentry;

namespace SchoolApp.Base.RestService;

public class RestServiceClient : FormsAuthenticationExchangeService, IRestServiceClient
{
    /// <summary>
    /// When the environment variable SCHOOLAPP_SERVER_URL is set, its address replaces the server
    /// addresses below (for tests and the phone host, which run a local server).
    /// </summary>
    private static readonly string ServerURLOverride = Environment.GetEnvironmentVariable("SCHOOLAPP_SERVER_URL");

    /// <summary>
    /// Probe order for GetAvailableServerAsync: the first entry is preferred, and the others are
    /// tried only if earlier ones fail.
    /// </summary>
    private static string[] RestServerURLs = ServerURLOverride != null ? new[] { ServerURLOverride } : new[] {
            "https://portal.example",
            "https://portal-backup.example"
        };
    /// <summary>
    /// Mutable: GetAvailableServerAsync rewrites it, while the constructor passes the value it has
    /// at that moment, so a client created before probing keeps the old address.
    /// </summary>
    private static string RestServerURL = ServerURLOverride ?? "https://portal.example";
    static readonly string AvailabilityQuery = "/api/Init/Availability";
    static readonly string OpenPageQuery = "/Account/OpenPage?p=";
    
    /// <summary>
    /// The base class receives the server address once, here; later changes to RestServerURL affect
    /// only the static URL helpers and clients created afterwards.
    /// </summary>
    public RestServiceClient() : base(RestServerURL)
    {
    }

    /// <summary>
    /// A failed connection check returns DefaultResult instead of calling the server, so callers
    /// get null content and null request and response.
    /// </summary>
    public override async Task<ExchangeResult<T>> Get<T>(string resource, object data, ConnectionMissingAction connectionMissingAction, bool ignoreConnectionCheck = false, int retryCount = 1)
    {
        try
        {
            if (ignoreConnectionCheck || VerifyConnection(connectionMissingAction, false, resource))
            {
                return await base.Get<T>(resource, data, connectionMissingAction, ignoreConnectionCheck, retryCount);
            }

            return DefaultResult<T>();
        }
        catch (System.Exception e)
        {
            if (Debugger.IsAttached && e != null)
            {
                Debugger.Break();
            }
            // A bare throw rethrows with the original stack trace; the debugger break only pauses
            // in debug sessions.
            throw;
        }
    }

    public override async Task<ExchangeResult<T>> Post<T>(string resource, object data, ConnectionMissingAction connectionMissingAction, bool ignoreConnectionCheck = false, int retryCount = 1)
    {
        try
        {
            if (ignoreConnectionCheck || VerifyConnection(connectionMissingAction, false, resource))
            {
                return await base.Post<T>(resource, data, connectionMissingAction, ignoreConnectionCheck, retryCount);
            }

            return DefaultResult<T>();
        }
        catch (System.Exception e)
        {
            if (Debugger.IsAttached && e != null)
            {
                Debugger.Break();
            }
            throw;
        }
    }

    public override async Task<ExchangeResult<T>> PostAsParams<T>(string resource, object data, ConnectionMissingAction connectionMissingAction, bool ignoreConnectionCheck = false, int retryCount = 1)
    {
        try
        {
            if (ignoreConnectionCheck || VerifyConnection(connectionMissingAction, false, resource))
            {
                return await base.PostAsParams<T>(resource, data, connectionMissingAction, ignoreConnectionCheck, retryCount);
            }

            return DefaultResult<T>();
        }
        catch (System.Exception e)
        {
            if (Debugger.IsAttached && e != null)
            {
                Debugger.Break();
            }
            throw;
        }
    }

    /// <summary>
    /// Returns at once from the connectivity state; the page or toast is queued on the main thread
    /// and shows up after the method has returned.
    /// </summary>
    public static bool VerifyConnection(ConnectionMissingAction connectionMissingAction, bool alwaysShowMessage, string resource)
    {
        var success = false;

        // Check whether network access is available.
        var state = GetNetworkAndServerState();
        if (state != ServerState.OK)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Navigation happens only when the root page is MainPage, so during startup or on
                // other root pages nothing is shown.
                if (connectionMissingAction == ConnectionMissingAction.InternetConnectionPage)
                {
                    SentrySdk.AddBreadcrumb("VerifyConnection.InternetConnectionPage", "Event", "Custom", new Dictionary<string, string> { { "resource", resource }});
                    var mainPage = Application.Current.MainPage;
                    if (mainPage is MainPage)
                    {
                        var connectionPage = new InternetConnectionPage();
                        var connectionViewModel = new InternetConnectionViewModel();
                        connectionViewModel.SetState(state);
                        connectionPage.BindingContext = connectionViewModel;
                        await PageNavigation.NavigateAsync(connectionPage);
                    }
                }

                if (connectionMissingAction == ConnectionMissingAction.ConnectionMessage)
                {
                    // The toast appears only when the caller forces it or the sync manager still
                    // believes it is online, which avoids repeating the message while known to be
                    // offline.
                    if (alwaysShowMessage || SyncManager.Instance.NetworkStatus == NetworkStatus.Online)
                    {
                        SentrySdk.AddBreadcrumb("VerifyConnection.ConnectionMessage && Online", "Event", "Custom");
                        var message = state == ServerState.InternetConnectionMising ? ResourceStrings.SlowOrNoInternetConnectionCheckYourSettings : ResourceStrings.ServerIsTemporarilyUnavailableDueToScheduledMaintenancePleaseTryAgainLater;
                        Acr.UserDialogs.UserDialogs.Instance.Toast(message, TimeSpan.FromSeconds(Session.Session.USERDIALOGS_TOAST_DURATION));
                    }
                }
            });
            success = false;
        }
        else
        {
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Only device connectivity is checked, not the server; Local access, such as Wi-Fi without
    /// internet, counts as missing.
    /// </summary>
    public static ServerState GetNetworkAndServerState()
    {
        var current = Connectivity.NetworkAccess;

        if (current == NetworkAccess.Local || current == NetworkAccess.None)
            return ServerState.InternetConnectionMising;
        
        return ServerState.OK;
    }

    public static async Task GetAvailableServerAsync()
    {
        // Reset to the primary server first, so if no probe succeeds, or there is no network, the
        // primary address is used.
        RestServerURL = RestServerURLs[0];

        var currentNetwork = Connectivity.NetworkAccess;
        if(currentNetwork is not (NetworkAccess.Local or NetworkAccess.None)) {
            // A short timeout keeps startup from hanging on an unreachable server; a timeout
            // counts as a failure and the next address is tried.
            using var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
            foreach (var availableServerURL in RestServerURLs)
            {
                var url = availableServerURL + AvailabilityQuery;
                try
                {
                    // Any successful response body counts as available; GetStringAsync throws on
                    // non-success status, which moves on to the next address.
                    var result = await httpClient.GetStringAsync(url);
                    RestServerURL = availableServerURL;
                    break;
                }
                catch (Exception e) { }
            }
        }
    }

    /// <summary>
    /// Example: url "/a" encodes to Base64 "L2E=", becomes "pmL2E=", and UrlEncode turns it into
    /// "pmL2E%3d", giving RestServerURL + "/Account/OpenPage?p=pmL2E%3d"; an empty url gives just
    /// "pm".
    /// </summary>
    public static string GetSiteURL(string url)
    {
        var resourceEncoded = !string.IsNullOrEmpty(url) ? Convert.ToBase64String(Encoding.UTF8.GetBytes(url)) : "";
        var siteUrl = System.Web.HttpUtility.UrlEncode("pm" + resourceEncoded);
        return RestServerURL + OpenPageQuery + siteUrl;
    }

    /// <summary>
    /// Gets the host of the URL.
    /// </summary>
    /// <returns>The host.</returns>
    public static string GetHost()
    {
        // Throws UriFormatException if RestServerURL is not an absolute URI.
        return new Uri(RestServerURL).Host;
    }

	/// <summary>
	/// Gets the restServerURL.
	/// </summary>
	/// <returns>The RestServerURL.</returns>
	public static string GetRestServerURL()
	{
		return RestServerURL;
	}

    ExchangeResult<T> DefaultResult<T>()
    {
        // Empty cookie list, null request and response, default content: the value returned when
        // the connection check blocks a request.
        return new ExchangeResult<T>(default, null, null, new List<Cookie>(), null);
    }
    
    /// <summary>
    /// Ignores the address chosen by probing: it returns the override or the primary site,
    /// whichever server is active.
    /// </summary>
    public static string GetOriginalSiteURL()
    {
        return ServerURLOverride ?? "https://portal.example";
    }

    public static async Task OpenVideoConferenceLink(string videoConferenceLink)
    {
        try
        {
            // if the link points to the own site, perform login
            if (videoConferenceLink.Contains("portal.example"))
            {
                // request the token to login to the browser
                var tokenRequest = await ServiceHelper.GetService<IGeneralService>().GetAuthToken();
                // If no token is returned, nothing is opened and the user sees no error.
                if (tokenRequest != null && tokenRequest.Content?.Token != null)
                {
                    // remove the site address from the link
                    var local = videoConferenceLink.Replace("https://portal.example", "");
                    // The returnUrl is escaped so its own query string survives inside this one;
                    // the token is inserted unescaped as received.
                    var forwardURL = $"{GetOriginalSiteURL()}/Account/LoginWithToken?token={tokenRequest.Content.Token}&returnUrl={Uri.EscapeDataString(local)}";
                    await Browser.Default.OpenAsync(forwardURL);
                }
            }
            else
            {
                await Browser.Default.OpenAsync(videoConferenceLink);
            }
        }
        catch (Exception e)
        {
            // An unexpected error occurred. No browser may be installed on the device.
            SentrySdk.CaptureException(e);
        }
    }
    
    public static async Task OpenUrlAsync(string url)
    {
        try
        {
            await Browser.Default.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }
        catch (Exception e)
        {
            // An unexpected error occurred. No browser may be installed on the device.
            SentrySdk.CaptureException(e);
        }
    }
    
    public static async Task<bool> OpenFileAsync(string url)
    {
        try
        {
            // When no app claims the URL, the browser is used and true is returned; false comes
            // only from an exception.
            var result = await Launcher.TryOpenAsync(url);
            if(!result)
            {
                await Browser.Default.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
                return true;
            }
            return result;
        }
        catch (Exception e)
        {
            // An unexpected error occurred. No browser may be installed on the device.
            SentrySdk.CaptureException(e);
        }

        return false;
    }
}

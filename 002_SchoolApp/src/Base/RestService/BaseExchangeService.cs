/*
 * Sends JSON requests to a Web API whose base URL is fixed at construction, through one HttpClient
 * whose handler owns a cookie container. Get and PostAsParams put the properties of a data object
 * into the query string, while Post puts the object into a JSON body; each adds a locale header
 * and passes the request to HandleRequest. HandleRequest sends a new clone of the request on each
 * attempt, up to 1 + maxRetries times, and stops at the first success status. _HandleRequest turns
 * timeouts and network exceptions into synthetic status codes, so every attempt yields a response.
 * HandleStatusCode then deserializes the body of a success response into an ExchangeResult. The
 * login, culture and time zone cookies live in static, cache-backed properties and are copied into
 * the container before every send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Microsoft.Maui.Storage;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Resx;
using SchoolApp.Synchronization;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Diagnostics;
using System.Threading;

namespace SchoolApp.Base.RestService
{
    /// <summary>
    /// This class is the base Rest service implementation for calling Web API and handling response
    /// </summary>
    public abstract class BaseExchangeService : IExchangeService
    {
        /// <summary>
        /// Owns the cookie container that carries the stored cookies out and collects any cookies
        /// the server sets; every request of this instance shares it.
        /// </summary>
        private HttpClientHandler ClientHandler;
        /// <summary>
        /// The single client for all requests of this instance; relative resources are resolved
        /// against BaseAddress.
        /// </summary>
        private HttpClient Client;

        /// <param name="restServerURL">example => protocol://host:port/path/</param>
        public BaseExchangeService(string restServerURL)
        {
            // The URL must be absolute or Uri throws. A trailing slash matters: with a base ending
            // in api/, the resource students resolves to api/students, but with a base ending in
            // api, that last segment is replaced.
            BaseAddress = new Uri(restServerURL);

            CookieContainer cookieContainer = new CookieContainer();
            ClientHandler = new HttpClientHandler
            {
                CookieContainer = cookieContainer,
            };

            // The second argument, disposeHandler false, means disposing the client does not
            // dispose ClientHandler.
            Client = new HttpClient(ClientHandler, false)
            {
                BaseAddress = BaseAddress
            };

            // Cookies saved in the cache from an earlier session are put back into the new
            // container here, so a stored login and culture are sent from the first request on.
            AddStoredCookies();

            // Only a positive id is sent. Zero or less leaves out the school cookie until
            // SetSchoolID is called.
            if (SchoolHelper.SchoolId > 0)
            {
                var uri = new Uri(Client.BaseAddress.OriginalString);

                cookieContainer.Add(uri, new Cookie("school", SchoolHelper.SchoolId.ToString()));
            }
        }

        /// <summary>
        /// Puts the login, culture and time zone cookies kept in the cache into the container.
        /// Called again before each request, because the cache may be read after this client was
        /// built; a cookie that is not stored is left as the container has it.
        /// </summary>
        private void AddStoredCookies()
        {
            // Only the name and value are copied, so each cookie is scoped to the base address
            // whatever domain, path or expiry it was stored with.
            var uri = new Uri(Client.BaseAddress.OriginalString);

            foreach (var cookie in new[] { TokenCookie, CultureCookie, TimeZoneCookie })
            {
                if (cookie != null)
                {
                    ClientHandler.CookieContainer.Add(uri, new Cookie(cookie.Name, cookie.Value));
                }
            }
        }

        /// <summary>
        /// Sends the school id as the "school" cookie from the next request on.
        /// </summary>
        public void SetSchoolID(int schoolID)
        {
            var uri = new Uri(Client.BaseAddress.OriginalString);

            // Adding a cookie with the same name for the same address replaces the one the
            // constructor may have set, so only the latest id is sent.
            ClientHandler.CookieContainer.Add(uri, new Cookie("school", schoolID.ToString()));
        }

        /// <summary>
        /// The sign-in cookie, kept in the secure cache (CacheManager); setting null drops the
        /// stored login.
        /// </summary>
        public static System.Net.Cookie TokenCookie
        {
            get { return CacheManager.Instance.TokenCookie; }
            set { CacheManager.Instance.TokenCookie = value; }
        }

        /// <summary>
        /// The culture cookie, kept in the secure cache like TokenCookie.
        /// </summary>
        public static System.Net.Cookie CultureCookie
        {
            get { return CacheManager.Instance.CultureCookie; }
            set { CacheManager.Instance.CultureCookie = value; }
        }

        /// <summary>
        /// The time zone cookie, kept in the secure cache like TokenCookie.
        /// </summary>
        public static System.Net.Cookie TimeZoneCookie
        {
            get { return CacheManager.Instance.TimeZoneCookie; }
            set { CacheManager.Instance.TimeZoneCookie = value; }
        }

        /// <summary>
        /// Kept in app preferences rather than in the secure cache; reads false until it is first
        /// set.
        /// </summary>
        public static bool RememberMe
        {
            get
            {
                return Preferences.Default.Get("LoginSettings.RememberMe", false);
            }
            set
            {
                Preferences.Default.Set("LoginSettings.RememberMe", value);
            }
        }

        /// <summary>
        /// Set once by the constructor and also used in the timing log text.
        /// </summary>
        protected Uri BaseAddress { get; set; }

        /// <summary>
        /// Serializes provided object to Json StringContent with Encoding.UTF8 and "application/json", use null for empty stringcontent
        /// </summary>
        private StringContent GetStringContent(object data)
        {
            // Post does not call this for null data, so a POST without data goes out with no body.
            if (data == null)
            {
                return null;
            }

            return new StringContent(JsonConvert.SerializeObject(data, new JsonSerializerSettings()), Encoding.UTF8, "application/json");
        }

        private string GetQueryString(params object[] data)
        {
            // Get and PostAsParams pass a single object, which params wraps in a one-element
            // array, so this branch is not reached from them. Null data becomes an array holding
            // null and yields a lone question mark.
            if (data == null)
            {
                return string.Empty;
            }

            // For example, new { id = 5, name = "a b" } gives ?id=5&name=a%20b, with parameters in
            // the order the properties are reflected.
            return $"?{string.Join("&", GetQueryParameters(data))}";
        }

        private IEnumerable<string> GetQueryParameters(params object[] data)
        {
            if (data != null)
            {
                if (data.Length == 0)
                {
                    yield break;
                }

                foreach (var item in data)
                {
                    if (item != null)
                    {
                        // GetRuntimeProperties also returns inherited and non-public properties,
                        // and each becomes a parameter. A nested object is not expanded; it
                        // becomes one parameter through its string form.
                        var properties = item.GetType().GetRuntimeProperties();

                        foreach (var property in properties)
                        {
                            yield return GetQueryParameter(property.Name, property.GetValue(item, null));
                        }
                    }
                }
            }
        }

        private string GetQueryParameter(string key, object value)
        {
            if (value is DateTime)
            {
                // DateTime uses the round-trip "O" format, so the fraction and offset or kind
                // marker are kept; its colons are then escaped as %3A.
                value = ((DateTime)value).ToString("O");
            }

            // Other values go through string interpolation, so numbers are formatted in the
            // current culture and a null value gives an empty parameter such as key=.
            return $"{Uri.EscapeDataString(key)}={Uri.EscapeDataString($"{value}")}";
        }

        /// <summary>
        /// retryCount becomes HandleRequest's maxRetries, so the default of 1 allows up to two
        /// sends, each with the 20-second timeout.
        /// </summary>
        public virtual async Task<ExchangeResult<T>> Get<T>(string resource, object data, ConnectionMissingAction connectionMissingAction = ConnectionMissingAction.InternetConnectionPage, bool ignoreConnectionCheck = false, int retryCount = 1)
        {
            // The query string is built once for the log text and again for the request. The
            // stopwatch writes only while a debugger is attached.
            using (var stopwatch = new StopwatchDebugger(nameof(BaseExchangeService), nameof(Get), $"{BaseAddress}{resource}{GetQueryString(data)}"))
            {

                var originalRequest = new HttpRequestMessage(HttpMethod.Get, $"{resource}{GetQueryString(data)}");

                // The header is added before the first send, so every clone made in HandleRequest
                // carries it.
                AddRequestedLocale(originalRequest, null);

                var response = await HandleRequest<T>(originalRequest, false, null, retryCount);

                if (response.Exception != null)
                {
                    stopwatch.Log($"Request EXCEPTION: {response.Exception?.ToString()}");
                }

                stopwatch.Log($"Request STATUSCODE: {response.Response?.StatusCode}");

                return response;
            }
        }

        /// <summary>
        /// A POST whose data goes into the query string, with no body; otherwise it follows the
        /// same path as Get.
        /// </summary>
        public virtual async Task<ExchangeResult<T>> PostAsParams<T>(string resource, object data, ConnectionMissingAction connectionMissingAction = ConnectionMissingAction.InternetConnectionPage, bool ignoreConnectionCheck = false, int retryCount = 1)
        {
            using (var stopwatch = new StopwatchDebugger(nameof(BaseExchangeService), nameof(PostAsParams), $"{BaseAddress}{resource}{GetQueryString(data)}"))
            {
                var originalRequest = new HttpRequestMessage(HttpMethod.Post, $"{resource}{GetQueryString(data)}");

                AddRequestedLocale(originalRequest, null);

                var response = await HandleRequest<T>(originalRequest, false, null, retryCount);

                if (response.Exception != null)
                {
                    stopwatch.Log($"STATUSCODE: {response.Exception?.ToString()}");
                }

                stopwatch.Log($"STATUSCODE: {response.Response?.StatusCode}");

                return response;
            }
        }

        /// <summary>
        /// The data goes into a UTF-8 JSON body, and the URL carries no query.
        /// </summary>
        public virtual async Task<ExchangeResult<T>> Post<T>(string resource, object data, ConnectionMissingAction connectionMissingAction = ConnectionMissingAction.InternetConnectionPage, bool ignoreConnectionCheck = false, int retryCount = 1)
        {
            using (var stopwatch = new StopwatchDebugger(nameof(BaseExchangeService), nameof(Post), $"{BaseAddress}{resource}"))
            {
                var originalRequest = new HttpRequestMessage(HttpMethod.Post, $"{resource}");

                AddRequestedLocale(originalRequest, null);

                if (data != null)
                {
                    originalRequest.Content = GetStringContent(data);
                }

                var response = await HandleRequest<T>(originalRequest, false, null, retryCount);

                if (response.Exception != null)
                {
                    stopwatch.Log($"STATUSCODE: {response.Exception?.ToString()}");
                }
                
                stopwatch.Log($"STATUSCODE: {response.Response?.StatusCode}");

                return response;
            }

        }

        /// <summary>
        /// Example: with maxRetries 3 there are up to four sends. If all four return 500, the
        /// fourth response goes to HandleStatusCode. Timeouts and network errors come back as
        /// status codes and are retried like server errors. The request reported in the result is
        /// the clone from the last attempt.
        /// </summary>
        protected async Task<ExchangeResult<T>> HandleRequest<T>(HttpRequestMessage originalRequest, bool hasRedirected = false, TimeSpan? timeoutOverride = null, int maxRetries = 3)
        {
            HandleRequestResult result = null;

            for (int i = 0; i < 1 + maxRetries; i++)
            {
                CustomDebug.WriteLine($"retrycount: {i}");

                // Each attempt sends a new clone: a request message can be sent only once.
                var request = Clone(originalRequest);
                result = await _HandleRequest<T>(originalRequest, request, hasRedirected, timeoutOverride);

                // Response is set by every path of _HandleRequest. Only the Success case in
                // HandleWebException throws instead, and that exception leaves HandleRequest too.
                if (result.Response.IsSuccessStatusCode)
                {
                    break;
                }
            }

            return await HandleStatusCode<T>(result.Response, result.JsonContent, result.Cookies, result.Request, originalRequest, hasRedirected, timeoutOverride, maxRetries);
        }

        private async Task<HandleRequestResult> _HandleRequest<T>(HttpRequestMessage originalRequest, HttpRequestMessage request, bool hasRedirected, TimeSpan? timeoutOverride)
        {
            HttpResponseMessage response = null;
            string jsonContent = null;

            // Each send has its own timeout, 20 seconds unless overridden (a shared client's
            // Timeout can't be changed once it has sent a request).
            using var timeout = new CancellationTokenSource(timeoutOverride ?? TimeSpan.FromSeconds(20.0));

            try
            {
                // Re-applied on each attempt, so a login or culture cookie written to the cache
                // since the last send goes out with this one.
                AddStoredCookies();

                response = await Client.SendAsync(request, timeout.Token);

                // If reading the body fails, one of the catches below replaces the response, and
                // the server's status is not kept.
                jsonContent = await response.Content.ReadAsStringAsync();
            }
            catch (TaskCanceledException ex) when (ex.Task?.Exception == null)
            {
                response = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.RequestTimeout
                };
            }
            catch (HttpRequestException ex) when (ex.InnerException is WebException)
            {
                var webException = (WebException)ex.InnerException;

                response = HandleWebException(webException);
            }
            catch (WebException ex)
            {
                response = HandleWebException(ex);
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>();
                properties.Add("Place", "_HandleRequest");
                TrackError(ex, properties);

                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
            }

            // Read after the send, so the list holds cookies the server set in this response as
            // well as the stored ones.
            var cookiesC = ClientHandler.CookieContainer.GetCookies(request.RequestUri);
            var cookies = cookiesC.Cast<Cookie>().ToList();

            return new HandleRequestResult(response, jsonContent, cookies, request);
        }

        /// <summary>
        /// Builds a synthetic response: any error body the server sent becomes its Content, and the
        /// exception's status picks the status code.
        /// </summary>
        private HttpResponseMessage HandleWebException(WebException ex)
        {
            var message = new HttpResponseMessage();

            if (ex.Response != null)
            {
                using (var errorResponse = (HttpWebResponse)ex.Response)
                {
                    using (var reader = new StreamReader(errorResponse.GetResponseStream()))
                    {
                        var error = reader.ReadToEnd();

                        message.Content = new StringContent(error, Encoding.UTF8, "application/json");
                    }
                }
            }

            // Connection and name lookup failures become 503; pending, canceled, timed-out and
            // send failures all become 408; a message over the length limit becomes 413.
            switch (ex.Status)
            {
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.NameResolutionFailure:
                    message.StatusCode = HttpStatusCode.ServiceUnavailable;
                    break;
                case WebExceptionStatus.MessageLengthLimitExceeded:
                    message.StatusCode = HttpStatusCode.RequestEntityTooLarge;
                    break;
                case WebExceptionStatus.Pending:
                    message.StatusCode = HttpStatusCode.RequestTimeout;
                    break;
                case WebExceptionStatus.RequestCanceled:
                case WebExceptionStatus.Timeout:
                    message.StatusCode = HttpStatusCode.RequestTimeout;
                    break;
                case WebExceptionStatus.SendFailure:
                    message.StatusCode = HttpStatusCode.RequestTimeout;
                    break;
                // Success throws instead of returning, and that exception leaves _HandleRequest;
                // every status not listed is an unknown error.
                case WebExceptionStatus.Success:
                    throw new InvalidOperationException($"{nameof(WebException)} has unexpected status.", ex);
                default:
                case WebExceptionStatus.UnknownError:
                    message.StatusCode = HttpStatusCode.InternalServerError;
                    break;
            }

            return message;
        }

        /// <summary>
        /// Content is deserialized only for success codes; other codes give default(T) with the
        /// response kept for the caller. Deserialize errors are reported to Sentry and also give
        /// default(T), so a null Content does not prove the call failed.
        /// </summary>
        protected virtual async Task<ExchangeResult<T>> HandleStatusCode<T>(HttpResponseMessage response, string jsonContent, List<Cookie> cookies, HttpRequestMessage request, HttpRequestMessage originalRequest, bool hasRedirected = false, TimeSpan? timeoutOverride = null, int maxRetries = 3)
        {
            if (response.IsSuccessStatusCode)
            {
                try
                {
                    // A null jsonContent makes Newtonsoft throw ArgumentNullException, which the
                    // first catch handles.
                    var content = JsonConvert.DeserializeObject<T>(jsonContent);
                    return new ExchangeResult<T>(content, request, response, cookies, null);
                }
                catch (ArgumentNullException ex)
                {
                    var properties = new Dictionary<string, string>();
                    properties.Add("type", nameof(ArgumentNullException));
                    properties.Add("jsonContent", jsonContent ?? "null");
                    // A stack trace longer than 150 characters is cut to its first 149 characters
                    // for the Sentry extra.
                    properties.Add("stacktrace", ex.StackTrace.Length > 150 ? ex.StackTrace.Substring(0, 149) : ex.StackTrace);
                    TrackError(ex, properties);

                    return new ExchangeResult<T>(default(T), request, response, cookies, null);
                }
                catch (JsonReaderException ex)
                {
                    var properties = new Dictionary<string, string>();
                    properties.Add("type", nameof(JsonReaderException));
                    properties.Add("jsonContent", jsonContent ?? "null");
                    properties.Add("stacktrace", ex.StackTrace.Length > 150 ? ex.StackTrace.Substring(0, 149) : ex.StackTrace);
                    TrackError(ex, properties);

                    return new ExchangeResult<T>(default(T), request, response, cookies, null);
                }
                catch (Exception ex)
                { 
                    var properties = new Dictionary<string, string>();
                    properties.Add("type", nameof(Exception));
                    properties.Add("jsonContent", jsonContent ?? "null");
                    properties.Add("stacktrace", ex.StackTrace.Length > 150 ? ex.StackTrace.Substring(0, 149) : ex.StackTrace);
                    TrackError(ex, properties);

                    return new ExchangeResult<T>(default(T), request, response, cookies, null);
                }
            }
            else
            {
                // Synthetic codes from _HandleRequest, such as 408 for a timeout, also end here
                // and give default(T), just like a server error.
                return new ExchangeResult<T>(default(T), request, response, cookies, null);
            }
        }

        /// <summary>
        /// Sends the error to Sentry with the properties as extras.
        /// </summary>
        private static void TrackError(Exception ex, Dictionary<string, string> properties)
        {
            SentrySdk.CaptureException(ex, scope =>
            {
                foreach (var property in properties)
                {
                    scope.SetExtra(property.Key, property.Value);
                }
            });
        }

        /// <summary>
        /// Copies the method, URI, version, properties and headers (the locale header among them)
        /// into a new message. Content is assigned, not copied, so every attempt uses the same
        /// content object. Headers are added without validation, so values accepted on the original
        /// are not rejected on the clone.
        /// </summary>
        public HttpRequestMessage Clone(HttpRequestMessage request)
        {
            HttpRequestMessage clone = new HttpRequestMessage(request.Method, request.RequestUri);

            clone.Content = request.Content;
            clone.Version = request.Version;

            foreach (KeyValuePair<string, object> prop in request.Properties)
            {
                clone.Properties.Add(prop);
            }

            foreach (KeyValuePair<string, IEnumerable<string>> header in request.Headers)
            {
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return clone;
        }

        /// <summary>
        /// Adds a "locale" header with the culture name, such as "en-US": the requested culture,
        /// else the app's culture (ResourceStrings.Culture), else the current UI culture.
        /// </summary>
        private void AddRequestedLocale(HttpRequestMessage message, CultureInfo requestedCulture)
        {
            if (requestedCulture == null)
            {
                requestedCulture = ResourceStrings.Culture ?? CultureInfo.CurrentUICulture;
            }

            if (requestedCulture != null)
            {
                message.Headers.Add("locale", requestedCulture.Name);
            }
        }
    }

    public class RedirectApiResponseExceptionContent
    {
        public string Location { get; set; }
        public string Token { get; set; }
    }

    /// <summary>
    /// Carries one attempt's outcome from _HandleRequest to HandleRequest: the real or synthetic
    /// response, the body text, the container's cookies for the request URI and the clone that was
    /// sent.
    /// </summary>
    class HandleRequestResult
    {
        public HandleRequestResult(HttpResponseMessage response, string jsonContent, List<Cookie> cookies, HttpRequestMessage request)
        {
            Response = response;
            JsonContent = jsonContent;
            Cookies = cookies;
            Request = request;
        }

        public HttpRequestMessage Request { get; set; }
        public HttpResponseMessage Response { get; set; }
        public string JsonContent { get; set; }
        public List<Cookie> Cookies { get; set; }
    }
}

/*
 * Wraps an Akavache blob cache, stored as an encrypted SQLite file, and the Akavache secure cache
 * behind one shared instance. InitCache must run before anything else, because Cache stays null
 * until then and every read or write goes through Cache.Value; the Lazy wrapper delays opening the
 * database until the first such access. The fetch helpers combine cached values with service
 * calls. A cached value is returned or posted at once, while a refresh either runs now or is
 * queued through SyncManager when the app is offline or not authenticated, and refreshed values
 * are written back under the same key. Selected filters and the download file list are kept in
 * fields after the first read, and culture, time zone and token cookies are loaded from the secure
 * cache during initialization and written back when they change.
 */
using Akavache;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using SchoolApp.Base.Localization;

namespace SchoolApp.Synchronization
{
    public sealed class CacheManager
    {
        #region Singleton

        /// <summary>
        /// The constructor is private, so this property is the only way to reach the cache; every
        /// caller shares the same Cache, memoized fields and cookies.
        /// </summary>
        public static CacheManager Instance { get; } = new CacheManager();

        #endregion

        #region Fields

        /// <summary>
        /// If pupil list should be fetched from server again.
        /// </summary>
        public bool FetchPupilFromServer { get; set; } = true;

        /// <summary>
        /// To clear cache memory when app restored to the device
        /// </summary>
        bool Initialized;

        /// <summary>
        /// Caching key for selected filter
        /// </summary>
        private static readonly string selectedFilterCacheKeyPupil = "SelectedFilter";

        /// <summary>
        /// Caching key for selected filter
        /// </summary>
        private static readonly string selectedFilterCacheKeyClass = "SelectedFilterClass";

        /// <summary>
        /// Caching key for download file list
        /// </summary>
        private static readonly string downloadFileList = "DownloadFileList";

        /// <summary>
        /// Memoized pupil filter; it stays null until GetPupilSelectedFilter finds a stored value
        /// or SetPupilSelectedFilter assigns one, so each read while it is null queries the cache
        /// again.
        /// </summary>
        SelectedFilter _SelectedFilter;

        /// <summary>
        /// Memoized download file list, filled lazily by GetDownloadFileList and replaced by
        /// SetDownloadFileList.
        /// </summary>
        DownloadFileList _DownloadFileListValue;

        #endregion

        #region Cache

        /// <summary>
        /// Private so that Instance is the only object; no cache is opened here, which is why
        /// InitCache has to be called first.
        /// </summary>
        CacheManager()
        {

        }

        /// <summary>
        /// Gets the cache.
        /// </summary>
        /// <value>The cache.</value>
        public Lazy<IBlobCache> Cache { get; set; }

        /// <summary>
        /// Runs its body only while Initialized is false, so repeated calls do nothing until
        /// Shutdown resets the flag.
        /// </summary>
        public async Task InitCache()
        {
            if (!Initialized)
            {
                // The application name is set before the Lazy is created so that Akavache's shared
                // caches, including BlobCache.Secure read by InitCookies, use this name.
                BlobCache.ApplicationName = Base.Helpers.SchoolHelper.BlobCacheApplicationName;

                // Only stores the factory; NewBlobCache runs when something first reads
                // Cache.Value.
                Cache = new Lazy<IBlobCache>(NewBlobCache);

                // Cookies are read from the secure cache here, so the cookie properties hold their
                // stored values once this call completes.
                await InitCookies();

                Initialized = true;
            }
        }

        /// <summary>
        /// Like InitCache, but it neither sets the application name nor reloads cookies; it only
        /// recreates the Lazy cache and marks the manager initialized.
        /// </summary>
        public void ReInitCache()
        {
            if (!Initialized)
            {
                Cache = new Lazy<IBlobCache>(NewBlobCache);

                Initialized = true;
            }
        }

        /// <summary>
        /// Factory for the Lazy cache. It makes sure the secret cache directory exists before
        /// opening the encrypted SQLite file at that directory joined with the database name.
        /// </summary>
        IBlobCache NewBlobCache()
        {
            var provider = Base.Helpers.ServiceHelper.GetService<IFilesystemProvider>();
            var dPath = provider.GetDefaultSecretCacheDirectory();
            // Blocks until the directory creation observable completes, so the SQLite file is
            // opened only after its folder exists.
            provider.CreateRecursive(dPath).SubscribeOn(BlobCache.TaskpoolScheduler).Wait();
            var localStorage = new Akavache.Sqlite3.SQLiteEncryptedBlobCache(System.IO.Path.Combine(dPath, Base.Helpers.SchoolHelper.BlobCacheDBName));
            return localStorage;
        }

        /// <summary>
        /// Closes the cache.
        /// </summary>
        public void Shutdown()
        {
            // Does nothing when the cache was never initialized or is already shut down.
            if (Initialized)
            {
                try
                {
                    // Checking IsValueCreated avoids opening a database only to close it again
                    // when nothing used the cache.
                    if (Cache.IsValueCreated)
                    {
                        Cache.Value.Dispose();
                        Cache.Value.Shutdown.Wait();
                        // A fresh Lazy replaces the disposed instance, so a later Cache.Value
                        // opens a new connection instead of returning the closed one.
                        Cache = new Lazy<IBlobCache>(NewBlobCache);
                    }
                    BlobCache.Secure.Flush().Wait();
                }
                catch (Exception exception1)
                {
                    // Errors during shutdown are reported to Sentry and not rethrown, so callers
                    // continue after a failed close.
                    Sentry.SentrySdk.CaptureException(exception1);
                }
                finally
                {
                    // Reset in finally, so InitCache or ReInitCache can run again even after a
                    // failed shutdown.
                    Initialized = false;
                }
            }
        }

        /// <summary>
        /// Clear the cache in memory
        /// </summary>
        /// <returns>The clear.</returns>
        public async Task Clear()
        {
            // Only acts on an initialized cache. It removes every entry, compacts the database and
            // then shuts it down, leaving Initialized false.
            if (Initialized)
            {
                Sentry.SentrySdk.AddBreadcrumb("Cache.Clear");
                await Cache.Value.InvalidateAll();
                await Cache.Value.Vacuum();
                Shutdown();
            }
        }

        /// <summary>
        /// Clears the student cache.
        /// </summary>
        public void ClearPupilsCache()
        {
            // Only raises the flag; no cached entries are removed here.
            FetchPupilFromServer = true;
        }

        #endregion

        #region GetCache

        /// <summary>
        /// First get cache if available then fetch from server
        /// </summary>
        public async Task GetCacheThenServiceValue<T>(string cacheKey, Func<Task<ExchangeResult<T>>> serviceMethodCall, Action<T> postResultMethod, bool waitOnAuthentication = true)
        {
            // Key presence is checked first so that a missing key takes the service branch instead
            // of reading an absent object.
            var keys = await Cache.Value.GetAllKeys();

            if (keys.Contains(cacheKey))//get from cache
            {
                var cacheValue = await Cache.Value.GetObject<T>(cacheKey);

                // When offline, or when authentication is needed but not yet done, or while
                // authenticating, the refresh is queued as a SyncJob named by the cache key;
                // otherwise it starts right away without being awaited, so the cached value is
                // delivered without waiting for the network.
                if (SyncManager.Instance.NetworkStatus == NetworkStatus.Offline
                || (waitOnAuthentication && !AccountManager.Instance.IsAuthenticated) || AccountManager.Instance.IsAuthenticating)
                    SyncManager.Instance.AddSync(new SyncJob(cacheKey, async () =>
                    {
                        await CallServiceMethodWithoutEmptyCache(cacheKey, cacheValue, serviceMethodCall, postResultMethod);
                    }), false);
                else
                    _ = CallServiceMethodWithoutEmptyCache(cacheKey, cacheValue, serviceMethodCall, postResultMethod);

                // The cached value is posted synchronously; any newer value from the refresh
                // reaches postResultMethod again through the main thread when it differs from this
                // one.
                postResultMethod(cacheValue);
            }
            else//get from service
            {
                // No cached value is available, so the same conditions decide between queueing the
                // first fetch and awaiting it now.
                if (SyncManager.Instance.NetworkStatus == NetworkStatus.Offline
                || (waitOnAuthentication && !AccountManager.Instance.IsAuthenticated) || AccountManager.Instance.IsAuthenticating)
                {
                    SyncManager.Instance.AddSync(new SyncJob(cacheKey, async () =>
                    {
                        await CallServiceMethodWithEmptyCache(cacheKey, serviceMethodCall, postResultMethod);
                    }), false);
                    // The caller receives default at once, for example null for a reference type,
                    // and gets the real value later when the queued job runs.
                    postResultMethod(default);
                }
                else
                    await CallServiceMethodWithEmptyCache(cacheKey, serviceMethodCall, postResultMethod);
            }
        }

        /// <summary>
        /// Fetches the value from service; falls back to the cache value if the service returns nothing
        /// </summary>
        /// <param name="cacheKey">cache key to be saved with</param>
        /// <param name="serviceMethodCall">service method call</param>
        /// <returns>Service value or last cache value</returns>
        public async Task<T> GetServiceOrCacheValue<T>(string cacheKey, Func<Task<ExchangeResult<T>>> serviceMethodCall)
        {
            // Asks the service first; a null result or null Content falls through to the cached
            // copy.
            var apiResult = await serviceMethodCall();

            if (apiResult != null && apiResult.Content != null)
            {
                var result = apiResult.Content;
                // A successful result overwrites the cached entry, so the next fallback returns
                // this value.
                await Cache.Value.InsertObject(cacheKey, result);
                return result;
            }

            var keys = await Cache.Value.GetAllKeys();

            if (keys.Contains(cacheKey))
                return await Cache.Value.GetObject<T>(cacheKey);
            else
                return default;
        }

        /// <summary>
        /// gets the value from cache, then refreshes it from service
        /// </summary>
        /// <param name="cacheKey">cache key to be saved with</param>
        /// <param name="serviceMethodCall">service method call</param>
        /// <param name="expiration">Time in which the cache value isn't fetched again</param>
        /// <param name="waitOnAuthentication">If true, value returned if the apps authenticated</param>
        /// <returns>Last cache value</returns>
        public async Task<T> GetCacheOrServiceValue<T>(string cacheKey, Func<Task<ExchangeResult<T>>> serviceMethodCall, TimeSpan? expiration, bool waitOnAuthentication = true)
        {
            // Returns a cached value immediately when one exists; only a missing key makes the
            // caller wait on the service.
            var keys = await Cache.Value.GetAllKeys();

            if (keys.Contains(cacheKey))
            {
                var cacheValue = await Cache.Value.GetObject<T>(cacheKey);

                if (SyncManager.Instance.NetworkStatus == NetworkStatus.Offline
                    || (waitOnAuthentication && !AccountManager.Instance.IsAuthenticated) || AccountManager.Instance.IsAuthenticating)
                    SyncManager.Instance.AddSync(new SyncJob(cacheKey, async () =>
                    {
                        // No postResultMethod is passed, so a refreshed value only updates the
                        // cache and is seen on the next call; expiration lets the refresh be
                        // skipped while the entry is still young.
                        await CallServiceMethodWithoutEmptyCache(cacheKey, cacheValue, serviceMethodCall, null, expiration);
                    }), false);
                else
                    _ = CallServiceMethodWithoutEmptyCache(cacheKey, cacheValue, serviceMethodCall, null, expiration);

                return cacheValue;
            }
            else
            {
                // A cache miss that cannot be fetched now returns default. A toast is shown only
                // when offline or while authenticating; an online but unauthenticated app returns
                // default without a toast.
                if (SyncManager.Instance.NetworkStatus == NetworkStatus.Offline || (waitOnAuthentication && !AccountManager.Instance.IsAuthenticated) ||
                    AccountManager.Instance.IsAuthenticating)
                {
                    if (SyncManager.Instance.NetworkStatus == NetworkStatus.Offline)
                        Acr.UserDialogs.UserDialogs.Instance.Toast(Resx.ResourceStrings.SlowOrNoInternetConnectionCheckYourSettings, TimeSpan.FromSeconds(Base.Session.Session.USERDIALOGS_TOAST_DURATION));
                    else if (AccountManager.Instance.IsAuthenticating)
                        Acr.UserDialogs.UserDialogs.Instance.Toast(Resx.ResourceStrings.CouldnTLoadDataPleaseVisitThisPageAgain, TimeSpan.FromSeconds(Base.Session.Session.USERDIALOGS_TOAST_DURATION));

                    return default;
                }

                // Awaited here, unlike the refresh path, because there is no cached value to
                // return in the meantime.
                var apiResult = await serviceMethodCall();

                if (apiResult.Content != null)
                {
                    var result = apiResult.Content;
                    await Cache.Value.InsertObject(cacheKey, result);
                    return result;
                }
                else
                    return default;
            }
        }

        /// <summary>
        /// First fetch from service then call post result
        /// </summary>
        private async Task CallServiceMethodWithEmptyCache<T>(string cacheKey, Func<Task<ExchangeResult<T>>> serviceMethodCall, Action<T> postResultMethod)
        {
            // Shared by the immediate and queued first fetch. A non-null Content is cached and
            // posted; a null Content posts default so the caller still gets a callback.
            var res = await serviceMethodCall();
            if (res.Content != null)
            {
                T newValue = res.Content;
                await Cache.Value.InsertObject(cacheKey, newValue);
                if (postResultMethod != null)
                    MainThread.BeginInvokeOnMainThread(() => postResultMethod(newValue));
            }
            else
            {
                if (postResultMethod != null)
                    MainThread.BeginInvokeOnMainThread(() => postResultMethod(default));
            }
        }

        /// <summary>
        /// Fetch from service unless the cache is still valid, call post result if the value changed
        /// </summary>
        private async Task CallServiceMethodWithoutEmptyCache<T>(string cacheKey, T previousValue, Func<Task<ExchangeResult<T>>> serviceMethodCall, Action<T> postResultMethod, TimeSpan? expirationTime = null)
        {
            try
            {
                // Stays false when no expiration is given, so the service is then always called.
                bool canGetFromCache = false;
                if (expirationTime != null)
                {
                    //Check the cache expiration
                    var dateTimeOffset = await Cache.Value.GetCreatedAt(cacheKey);

                    if (dateTimeOffset != null)
                    {
                        // Age of the cached entry. For example, an entry created 10 minutes ago
                        // with a 30 minute expiration gives 10 < 30, so the service call is
                        // skipped; at 45 minutes it is made.
                        TimeSpan timeSpan = DateTime.Now - dateTimeOffset.Value;
                        if (timeSpan < expirationTime)
                        {
                            //Don't fetch from service, cache expire time isn't over yet.
                            canGetFromCache = true;
                        }
                    }
                }

                if (!canGetFromCache)
                {
                    var res = await serviceMethodCall();
                    if (res.Content != null)
                    {
                        T newValue = res.Content;
                        // The callback runs only when the fetched value differs from the one
                        // already delivered, which avoids reposting identical data.
                        if (!Base.Helpers.CompareHelper.Compare(newValue, previousValue))
                        {
                            if (postResultMethod != null)
                                MainThread.BeginInvokeOnMainThread(() => postResultMethod(newValue));
                        }

                        // Written even when equal to the previous value, which refreshes the
                        // entry's creation time used by the expiration check.
                        await Cache.Value.InsertObject(cacheKey, newValue);
                    }
                    else
                    {
                        if (postResultMethod != null)
                            MainThread.BeginInvokeOnMainThread(() => postResultMethod(default));
                    }
                }
            }
            catch(Exception exception1)
            {
                // Failures are reported to Sentry and swallowed, because this method often runs
                // unawaited or inside a sync job where no caller could catch them.
                Sentry.SentrySdk.CaptureException(exception1);
            }
        }

        /// <summary>
        /// Gets the pupil selected filter.
        /// </summary>
        /// <returns>The pupil selected filter.</returns>
        public async Task<SelectedFilter> GetPupilSelectedFilter()
        { 
            // The cache is read only while no filter is held in memory; once found or set, the
            // field is returned directly.
            if (_SelectedFilter == null)
            {
                try
                {
                    var keys = await Cache.Value.GetAllKeys();

                    if (keys.Contains(selectedFilterCacheKeyPupil))
                        _SelectedFilter = await Cache.Value.GetObject<SelectedFilter>(selectedFilterCacheKeyPupil);
                }
                catch (Exception e)
                {
                    // A read failure leaves the field null, so the method returns null and tries
                    // again on the next call.
                    Sentry.SentrySdk.CaptureException(e);
                }
            }

            return _SelectedFilter;
        }

        /// <summary>
        /// Sets the pupil selected filter.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public void SetPupilSelectedFilter(SelectedFilter filter)
        {
            try
            {
                // The result of the insert is not awaited here, so this method returns before the
                // write is confirmed.
                Cache.Value.InsertObject(selectedFilterCacheKeyPupil, filter);
            }
            catch (Exception e)
            {
                Sentry.SentrySdk.CaptureException(e);
            }

            // The in-memory value is updated even if the insert threw, so later reads in this
            // session still return the new filter.
            _SelectedFilter = filter;
        }

        /// <summary>
        /// Gets a value from cache.
        /// </summary>
        /// <param name="key">Cache key</param>
        /// <returns>value. Result can be null.</returns>
        public async Task<int?> GetCacheValue(string key)
        {
            // A missing key returns default, which for int? is null, so callers can tell an absent
            // value from a stored zero.
            var keys = await Cache.Value.GetAllKeys();
            if (keys.Contains(key))
                return await Cache.Value.GetObject<int>(key);
            return default;
        }

        /// <summary>
        /// Sets a value to cache.
        /// </summary>
        /// <param name="key">Cache key</param>
        /// <param name="value">value</param>
        public async Task SetCacheValue(string key, int value)
        {
            await Cache.Value.InsertObject(key, value);
        }

        /// <summary>
        /// Gets the class selected filter.
        /// </summary>
        /// <returns>The class selected filter.</returns>
        public async Task<SelectedFilter> GetClassSelectedFilter()
        {
            // Unlike the pupil filter, this one is not memoized and reads the cache on every call.
            var keys = await Cache.Value.GetAllKeys();

            if (keys.Contains(selectedFilterCacheKeyClass))
                return await Cache.Value.GetObject<SelectedFilter>(selectedFilterCacheKeyClass);
            else
                return null;
        }

        /// <summary>
        /// Sets the class selected filter.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public void SetClassSelectedFilter(SelectedFilter filter)
        {
            Cache.Value.InsertObject(selectedFilterCacheKeyClass, filter);
        }

        /// <summary>
        /// Gets the DownloadFileList from cache
        /// </summary>
        /// <returns>The download file list.</returns>
        public async Task<DownloadFileList> GetDownloadFileList()
        {
            try
            {
                // Reads the cache only while nothing is memoized; a missing key leaves the field
                // null and the next call checks again.
                if (_DownloadFileListValue == null)
                {
                    var keys = await Cache.Value.GetAllKeys();

                    if (keys.Contains(downloadFileList))
                        _DownloadFileListValue = await Cache.Value.GetObject<DownloadFileList>(downloadFileList);
                }

                return _DownloadFileListValue;
            }
            catch (Exception e)
            {
                Sentry.SentrySdk.CaptureException(e);
            }

            // Reached only after an exception, so a failed read and an absent list both come back
            // as null.
            return null;
        }

        /// <summary>
        /// Sets the DownloadFileList to cache
        /// </summary>
        /// <param name="list">List.</param>
        public void SetDownloadFileList(DownloadFileList list)
        {
            try
            {
                // The field is set before the insert, so the new list is returned by later reads
                // even if the insert throws.
                _DownloadFileListValue = list;
                Cache.Value.InsertObject(downloadFileList, list);
            }
            catch (Exception e)
            {
                Sentry.SentrySdk.CaptureException(e);
            }
        }
        #endregion

        #region Secure Cache
        /// <summary>
        /// Read object in the secure cache
        /// </summary>
        /// <typeparam name="T">Type of return class</typeparam>
        /// <param name="key">Key to request</param>
        /// <returns>The object</returns>
        public async Task<T> GetSecureValue<T>(string key) where T : class
        {
            // Catch turns any error in the read observable into null, so a missing key yields null
            // instead of throwing.
            return await BlobCache.Secure.GetObject<T>(key).Catch(Observable.Return<T>(null));
        }

        /// <summary>
        /// Write object in the secure cache
        /// </summary>
        /// <typeparam name="T">Type of add class</typeparam>
        /// <param name="key">Key to set</param>
        /// <param name="value">The object</param>
        public void PutSecureValue<T>(string key, T value)
        {
            BlobCache.Secure.InsertObject<T>(key, value);
        }

        /// <summary>
        /// Clear object value in the secure cache
        /// </summary>
        /// <param name="key">Key to clear</param>
        public void ClearSecureValue(string key)
        {
            try
            {
                // Any exception from invalidating the key is ignored, so clearing a key that does
                // not exist has no effect on the caller.
                BlobCache.Secure.Invalidate(key);
            }
            catch (Exception)
            {
                // 404 when no exist?! Ignore
            }
        }
        #endregion

        #region Cookies

        /// <summary>
        /// Keys under which the three cookies are persisted in the secure cache.
        /// </summary>
        readonly static string CULT_KEY = "CultureCookie";
        readonly static string TIMEZONE_KEY = "TimeZoneCookie";
        readonly static string TOKEN_KEY = "TokenCookie";

        Cookie _CultureCookie;
        Cookie _TimeZoneCookie;
        Cookie _TokenCookie;

        async Task InitCookies()
        { 
            // The stored cookie is loaded into the field directly, bypassing the setter, so
            // loading does not write it back.
            _CultureCookie = await GetSecureValue<Cookie>(CULT_KEY);
            if (Preferences.Default.ContainsKey(AccountManager.LOCALE_KEY))
            {
                string cultureCode = Preferences.Default.Get<string>(AccountManager.LOCALE_KEY, Base.Helpers.SchoolHelper.DefaultLocale);
                // Built through the setter, which stores it only if its value differs from the
                // loaded cookie. With locale "de-DE" the value is "c=de-DE|uic=de-DE", valid for
                // one year from now in UTC.
                CultureCookie = new Cookie { Expires = DateTime.UtcNow.AddYears(1), Name = ".AspNetCore.Culture", Value = "c=" + cultureCode + "|uic=" + cultureCode, Domain = Base.RestService.RestServiceClient.GetHost() };
            }

            _TimeZoneCookie = await GetSecureValue<Cookie>(TIMEZONE_KEY);
            if (Preferences.Default.ContainsKey(AccountManager.TIMEZONE_KEY))
            {
                var defaultTimeZone = Base.Helpers.ServiceHelper.GetService<ITimeZoneService>().GetDefaultTimeZone();

                // Without a default time zone from the service no time zone cookie is built, and
                // the stored one, if any, is kept.
                if (defaultTimeZone != null)
                {
                    string cultureCode = Preferences.Default.Get<string>(AccountManager.TIMEZONE_KEY, defaultTimeZone.Id);

                    string serverTimeZone = null;


                    TimeZoneModel timeZoneModel = Base.Helpers.ServiceHelper.GetService<ITimeZoneService>().GetTimeZone(cultureCode);
                    // When the selected zone has no server id, serverTimeZone stays null and the
                    // cookie is created with a null value.
                    if (!string.IsNullOrEmpty(timeZoneModel?.ServerTimeZoneId))
                    {

                        // URL-encoded for use as a cookie value; for example "W. Europe Standard
                        // Time" becomes "W.+Europe+Standard+Time".
                        serverTimeZone = System.Web.HttpUtility.UrlEncode(timeZoneModel.ServerTimeZoneId);
                    }

                    TimeZoneCookie = new Cookie { Expires = DateTime.UtcNow.AddYears(1), Name = "timezone", Value = serverTimeZone, Domain = Base.RestService.RestServiceClient.GetHost() };

                }
            }
            // The token cookie is only loaded here; it changes when something assigns TokenCookie.
            _TokenCookie = await GetSecureValue<Cookie>(TOKEN_KEY);
        }

        public Cookie CultureCookie
        {
            get
            {
                return _CultureCookie;
            }
            set
            {
                // Writes only when no cookie is held, when clearing to null, or when the value
                // text changes. Assigning a cookie with the same Value keeps the old instance and
                // its old expiry and domain.
                if (_CultureCookie == null || value == null || _CultureCookie.Value != value.Value)
                {
                    PutSecureValue<Cookie>(CULT_KEY, value);
                    _CultureCookie = value;
                }
            }
        }

        public Cookie TimeZoneCookie
        {
            get
            {
                return _TimeZoneCookie;
            }
            set
            {
                // Same rule as CultureCookie: an equal Value is not persisted and does not replace
                // the current cookie.
                if (_TimeZoneCookie == null || value == null || _TimeZoneCookie.Value != value.Value)
                {
                    PutSecureValue<Cookie>(TIMEZONE_KEY, value);
                    _TimeZoneCookie = value;
                }
            }
        }

        public Cookie TokenCookie
        {
            get
            {
                return _TokenCookie;
            }
            set
            {
                // Same rule as the other cookies; assigning null always persists null and clears
                // the field.
                if (_TokenCookie == null || value == null || _TokenCookie.Value != value.Value)
                {
                    PutSecureValue<Cookie>(TOKEN_KEY, value);
                    _TokenCookie = value;
                }
            }
        }

        #endregion
    }
}

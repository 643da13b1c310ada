/*
 * Fetches the news list through a REST client and keeps the locally cached copies of that list in
 * step after each successful write. Reads go through CacheManager under a key made of
 * "NewsService|GetNewsList|" plus the getLast flag, so a separate list is cached for each flag
 * value. Each write posts to the server first; only when the server returns content, or true, does
 * the matching private method patch the cached lists. Those methods find every cache key
 * containing "NewsService|GetNewsList", edit the stored lists and write them back. Cache failures
 * are sent to Sentry and swallowed, so the server result still reaches the caller.
 */
using System.Reactive.Linq;
using Akavache;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService;

public class NewsService : INewsService
{
    private readonly IRestServiceClient _ExchangeService;

    /// <summary>
    /// Every endpoint path below is built by appending an action name to this prefix.
    /// </summary>
    private string GetBaseResource()
    {
        return $"api/News";
    }

    public NewsService(IRestServiceClient exchangeService)
    {
        _ExchangeService = exchangeService;
    }

    /// <summary>
    /// Takes the fresh path only when the caller asks for it, the network is not offline and no
    /// sign-in is in progress. In every other case, including offline, the callback is handed to
    /// CacheManager's cache-then-service read.
    /// </summary>
    public async Task GetNewsList(bool alwaysFetchNew, Action<List<NewsViewModel>> resultMethod, bool getLast = false)
    {
        if (alwaysFetchNew &&
            SyncManager.Instance.NetworkStatus != NetworkStatus.Offline && !AccountManager.Instance.IsAuthenticating)
        {
            // The bool is concatenated as text, so getLast false gives the key
            // "NewsService|GetNewsList|False".
            var result = await CacheManager.Instance.GetServiceOrCacheValue("NewsService|GetNewsList|" + getLast,
                async () => { return await GetNewsListAsync(getLast); });

            // A null result means resultMethod is never called on this path, so callers get no
            // notification of a failed fetch.
            if (result != null)
            {
                Sentry.SentrySdk.ConfigureScope(scope => { scope.SetExtra("ResultCount", result?.Count ?? 0); });
                resultMethod(result);
            }
        }
        else
        {
            await CacheManager.Instance.GetCacheThenServiceValue("NewsService|GetNewsList|" + getLast,
                async () => { return await GetNewsListAsync(getLast); }, resultMethod);
        }
    }

    private async Task<ExchangeResult<List<NewsViewModel>>> GetNewsListAsync(bool getLast)
    {
        // getLast travels as a request parameter, and a missing connection is reported with a
        // message rather than a page.
        return await _ExchangeService.Get<List<NewsViewModel>>(GetBaseResource() + "/GetNewsList", new { getLast },
            ConnectionMissingAction.ConnectionMessage);
    }

    public async Task<ExchangeResult<NewsSendResponseModel>> AddClassNews(NewsSendModel model)
    {
        // Unlike the other writes here, a missing connection on this call leads to the internet
        // connection page.
        var result = await _ExchangeService.Post<NewsSendResponseModel>($"{GetBaseResource()}/AddClassNews", model,
            ConnectionMissingAction.InternetConnectionPage);
        // The cache gets the new item only when the server returned a response body, because its
        // ID comes from that response.
        if (result?.Content != null) await AddClassNewsCache(model, result.Content);

        return result;
    }

    public async Task<ExchangeResult<bool>> ChangeStatus(int newsId)
    {
        var result = await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/ChangeStatus", new { newsId },
            ConnectionMissingAction.ConnectionMessage);
        // A null result or a false answer leaves the cache untouched.
        if (result?.Content ?? false) await ChangeStatusCache(newsId);

        return result;
    }

    public async Task<ExchangeResult<bool>> AddReaction(int newsId, NewsReaction reaction)
    {
        var result = await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/AddReaction",
            new { newsId, reaction = reaction.GetHashCode() }, ConnectionMissingAction.ConnectionMessage);
        if (result?.Content ?? false) await AddReactionCache(newsId);

        return result;
    }

    public async Task<ExchangeResult<bool>> MarkAllAsSeen()
    {
        var result = await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/MarkAllAsSeen", new { },
            ConnectionMissingAction.ConnectionMessage);
        if (result?.Content ?? false) await MarkAllAsSeenCache();

        return result;
    }

    /// <summary>
    /// Sets HasReaction on every cached entry whose ID matches, in both getLast lists, so the UI
    /// shows the reaction before the next fetch.
    /// </summary>
    private async Task AddReactionCache(int newsId)
    {
        try
        {
            var blobCache = CacheManager.Instance.Cache.Value;
            // Contains, not an exact match, is what picks up both the True and False suffixed
            // keys.
            var keys = (await blobCache.GetAllKeys()).Where(x => x.Contains("NewsService|GetNewsList")).ToList();
            foreach (var key in keys)
                try
                {
                    // Each key has its own try, so one unreadable entry does not stop the rest
                    // from being patched.
                    var value = await blobCache.GetObject<List<NewsViewModel>>(key);
                    Sentry.SentrySdk.ConfigureScope(scope =>
                    {
                        scope.SetExtra("Key", key);
                        scope.SetExtra("ValueLength", value?.Count ?? 0);
                    });

                    if (value != null)
                    {
                        var hasChanges = false;
                        foreach (var item in value)
                        {
                            if (item.ID == newsId)
                            {
                                item.HasReaction = true;
                                hasChanges = true;
                            }
                        }

                        // The list is rewritten only when at least one item matched, which avoids
                        // a write for lists that lack this news item.
                        if (hasChanges) await blobCache.InsertObject(key, value);
                    }
                }
                catch (Exception e)
                {
                    Sentry.SentrySdk.CaptureException(e);
                }
        }
        catch (Exception e)
        {
            Sentry.SentrySdk.CaptureException(e);
        }
    }

    /// <summary>
    /// Marks the matching news item as received in every cached list, following the same per-key
    /// pattern as AddReactionCache.
    /// </summary>
    private async Task ChangeStatusCache(int newsId)
    {
        try
        {
            var blobCache = CacheManager.Instance.Cache.Value;
            var keys = (await blobCache.GetAllKeys()).Where(x => x.Contains("NewsService|GetNewsList"));
            foreach (var key in keys)
                try
                {
                    var value = await blobCache.GetObject<List<NewsViewModel>>(key);
                    Sentry.SentrySdk.ConfigureScope(scope =>
                    {
                        scope.SetExtra("Key", key);
                        scope.SetExtra("ValueLength", value?.Count ?? 0);
                    });

                    if (value != null)
                    {
                        var hasChanges = false;
                        foreach (var item in value)
                        {
                            if (item.ID == newsId)
                            {
                                item.IsReceived = true;
                                hasChanges = true;
                            }
                        }

                        if (hasChanges) await blobCache.InsertObject(key, value);
                    }
                }
                catch (Exception e)
                {
                    Sentry.SentrySdk.CaptureException(e);
                }
        }
        catch (Exception e)
        {
            Sentry.SentrySdk.CaptureException(e);
        }
    }

    /// <summary>
    /// Sets IsReceived on every item of every cached list.
    /// </summary>
    private async Task MarkAllAsSeenCache()
    {
        try
        {
            var blobCache = CacheManager.Instance.Cache.Value;
            var keys = (await blobCache.GetAllKeys()).Where(x => x.Contains("NewsService|GetNewsList"));
            foreach (var key in keys)
                try
                {
                    var value = await blobCache.GetObject<List<NewsViewModel>>(key);
                    Sentry.SentrySdk.ConfigureScope(scope =>
                    {
                        scope.SetExtra("Key", key);
                        scope.SetExtra("ValueLength", value?.Count ?? 0);
                    });
                    // An empty list is skipped, while a non-empty list is rewritten even if all
                    // its items were already received.
                    if (value != null && value.Any())
                    {
                        foreach (var item in value)
                        {
                            item.IsReceived = true;
                        }
                        await blobCache.InsertObject(key, value);
                    }
                }
                catch (Exception e)
                {
                    Sentry.SentrySdk.CaptureException(e);
                }
        }
        catch (Exception e)
        {
            Sentry.SentrySdk.CaptureException(e);
        }
    }

    /// <summary>
    /// Builds a local copy of the news just sent and puts it into each cached list, so it appears
    /// without a refetch.
    /// </summary>
    private async Task AddClassNewsCache(NewsSendModel model, NewsSendResponseModel responseModel)
    {
        try
        {
            var blobCache = CacheManager.Instance.Cache.Value;
            var keys = (await blobCache.GetAllKeys()).Where(x => x.Contains("NewsService|GetNewsList")).ToList();
            foreach (var key in keys)
                try
                {
                    var value = await blobCache.GetObject<List<NewsViewModel>>(key);
                    Sentry.SentrySdk.ConfigureScope(scope =>
                    {
                        scope.SetExtra("Key", key);
                        scope.SetExtra("ValueLength", value?.Count ?? 0);
                    });

                    if (value != null)
                    {
                        // Inserted at index 0 so the new item comes first. CreatedDate uses the
                        // device clock, and Images starts empty while the attachments go into
                        // ImageList.
                        value.Insert(0, new NewsViewModel
                        {
                            CreatedDate = DateTime.Now,
                            FileList = model.Files,
                            HasReaction = false,
                            ID = responseModel.ID,
                            ImageList = model.Attachments,
                            Images = new List<string>(),
                            IsReceived = false,
                            Message = model.Message,
                            Title = model.Title,
                        });
                        await blobCache.InsertObject(key, value);
                    }
                }
                catch (Exception e)
                {
                    Sentry.SentrySdk.CaptureException(e);
                }
        }
        catch (Exception e)
        {
            Sentry.SentrySdk.CaptureException(e);
        }
    }
}

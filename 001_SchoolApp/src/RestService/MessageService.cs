/*
 * Client for the "api/UserMessage" endpoints over an injected REST client, and the source of the
 * cache keys that the other parts of this partial class edit after a write. Message-list and
 * group-data reads go through CacheManager under keys that encode the call and its arguments. The
 * result is passed to a callback, either as cached data and then service data, or as one
 * cached-or-fetched value on request. Notification and anonymous-message calls go straight to the
 * server without caching.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
namespace SchoolApp.RestService;
public partial class MessageService : IMessageService
{
    readonly IRestServiceClient _ExchangeService;
    /// <summary>
    /// Every endpoint path is built from this prefix.
    /// </summary>
    string GetBaseResource()
    {
        return "api/UserMessage";
    }
    public MessageService(IRestServiceClient exchangeService)
    {
        _ExchangeService = exchangeService;
    }

    public async Task GetMessageGroupMessages(int selectedMessageGroupID, int senderMessageGroupID, Action<List<UserMessageViewModel>> resultMethod)
    {
        // ChangeReactionCache and SendGroupMessageCache search for this key format, so changing it
        // stops their cache updates. For example, selected 5 and sender 9 give
        // "MessageService|GetMessageGroupMessages|5|9".
        await CacheManager.Instance.GetCacheThenServiceValue($"MessageService|GetMessageGroupMessages|{selectedMessageGroupID}|{senderMessageGroupID}",
           async () => await GetMessageGroupMessagesAsync(selectedMessageGroupID, senderMessageGroupID),
           resultMethod);
    }

    public async Task GetAdditionalMessageGroupMessages(int selectedMessageGroupID, int senderMessageGroupID, int lastID, Action<List<UserMessageViewModel>> resultMethod)
    {
        // lastID makes each page a separate entry. The embedded "GetMessageGroupMessages" lets the
        // reaction, delete and edit updates find these pages, while the send updates, which search
        // for the "MessageService|" form, skip them.
        await CacheManager.Instance.GetCacheThenServiceValue($"GetAdditionalMessageGroupMessages|GetMessageGroupMessages|{selectedMessageGroupID}|{senderMessageGroupID}|{lastID}",
           async () => await GetAdditionalMessageGroupMessagesAsync(selectedMessageGroupID, senderMessageGroupID, lastID),
           resultMethod);
    }

    public async Task GetMessageGroupData(bool includeMessageGroupFilter, Action<MessageGroupListModel> resultMethod, bool fetchFromCacheOrService = false)
    {
        // With the flag set, one value comes from cache or service with a 100-hour span and
        // resultMethod runs once; otherwise GetCacheThenServiceValue drives the callback.
        if (fetchFromCacheOrService)

        {
            // Both branches share the key that ChangeStatusCache searches for.
            var data = await CacheManager.Instance.GetCacheOrServiceValue($"MessageService|GetMessageGroupData|{includeMessageGroupFilter}",
            async () => await GetMessageGroupDataAsync(includeMessageGroupFilter),
            TimeSpan.FromHours(100));

            resultMethod(data);
        }
        else
        {
            await CacheManager.Instance.GetCacheThenServiceValue($"MessageService|GetMessageGroupData|{includeMessageGroupFilter}",
            async () => await GetMessageGroupDataAsync(includeMessageGroupFilter),
            resultMethod);
        }
    }

    private async Task<ExchangeResult<List<UserMessageViewModel>>> GetAdditionalMessageGroupMessagesAsync(int selectedMessageGroupID, int senderMessageGroupID, int lastID)
    {
        return await _ExchangeService.Get<List<UserMessageViewModel>>($"{GetBaseResource()}/GetAdditionalMessageGroupMessages", new { selectedMessageGroupID, senderMessageGroupID, lastID }, ConnectionMissingAction.ConnectionMessage);
    }

    private async Task<ExchangeResult<List<UserMessageViewModel>>> GetMessageGroupMessagesAsync(int selectedMessageGroupID, int senderMessageGroupID)
    {
        return await _ExchangeService.Get<List<UserMessageViewModel>>($"{GetBaseResource()}/GetMessageGroupMessages", new { selectedMessageGroupID, senderMessageGroupID }, ConnectionMissingAction.ConnectionMessage);
    }

    public async Task<ExchangeResult<bool>> SendNotification(SendNotificationModel model)
    {
        return await _ExchangeService.Post<bool>($"{GetBaseResource()}/SendNotification", model, ConnectionMissingAction.InternetConnectionPage);
    }

    public async Task<ExchangeResult<bool>> SendParentNotificationCallApproval(ParentNotificationCallApprovalModel model)
    {
        return await _ExchangeService.Post<bool>($"{GetBaseResource()}/SendParentNotificationCallApproval", model, ConnectionMissingAction.InternetConnectionPage);
    }

    /// <summary>
    /// Unlike the message reads, this call is not cached and uses InternetConnectionPage when the
    /// connection is missing.
    /// </summary>
    public async Task<ExchangeResult<List<NotificationModel>>> GetLatestNotifications()
    {
        return await _ExchangeService.Get<List<NotificationModel>>($"{GetBaseResource()}/GetLatestNotifications", new { }, ConnectionMissingAction.InternetConnectionPage);
    }

    public async Task<ExchangeResult<SendAnonymousMessageResultModel>> SendAnonymousMessage(AnonymousMessageModel model)
    {
        return await _ExchangeService.Post<SendAnonymousMessageResultModel>($"{GetBaseResource()}/SendAnonymousMessage", model, ConnectionMissingAction.InternetConnectionPage);
    }

    public async Task<ExchangeResult<TrackAnonymousMessageResultModel>> TrackAnonymousMessage(TrackAnonymousMessageModel model)
    {
        return await _ExchangeService.Post<TrackAnonymousMessageResultModel>($"{GetBaseResource()}/TrackAnonymousMessage", model, ConnectionMissingAction.InternetConnectionPage);
    }

    private async Task<ExchangeResult<MessageGroupListModel>> GetMessageGroupDataAsync(bool includeMessageGroupFilter)
    {
        var t = await _ExchangeService.Get<MessageGroupListModel>($"{GetBaseResource()}/GetMessageGroupData", new { includeMessageGroupFilter }, ConnectionMissingAction.ConnectionMessage);
        return t;
    }
}

/*
 * Wraps the api/User endpoints of an injected IRestServiceClient, caching reads through
 * CacheManager and sending account changes straight to the server. Notification reads build both
 * their cache key and their request on a device id that GetDeviceId takes from the session's
 * OneSignal data on each call. GetUserData awaits GetServiceOrCacheValue and returns the model.
 * The other cached reads deliver results only through the caller's callback, while the connect and
 * update calls bypass the cache.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService;

internal class UserService : IUserService
{
    private readonly IRestServiceClient _ExchangeService;
    /// <summary>
    /// Read only by GetDeviceId.
    /// </summary>
    private readonly ISession _Session;

    private string GetBaseResource()
    {
        return "api/User";
    }

    public UserService(IRestServiceClient exchangeService, ISession session)
    {
        _ExchangeService = exchangeService;
        _Session = session;
    }

    public async Task<UserModel> GetUserData(int appId, string userId)
    {
        // The key includes both appId and userId, e.g. appId 2 and userId "abc" give
        // "UserService|GetUserData|2|abc".
        return await CacheManager.Instance.GetServiceOrCacheValue<UserModel>("UserService|GetUserData|" + appId + "|" + userId, async () => await GetUserDataAsync(appId, userId));
    }

    public async Task GetNotificationMessages(Action<List<NotificationMessageModel>> resultMethod)
    {
        // This may be null when the session has no OneSignal data; concatenating null adds an
        // empty string, so all such calls share the key "UserService|GetNotificationMessages|".
        var deviceId = GetDeviceId();

        await CacheManager.Instance.GetCacheThenServiceValue<List<NotificationMessageModel>>("UserService|GetNotificationMessages|" + deviceId, async () => await GetNotificationMessagesAsync(deviceId), resultMethod);
    }

    public async Task GetAdditionalNotificationMessages(int lastID, Action<List<NotificationMessageModel>> resultMethod)
    {
        var deviceId = GetDeviceId();

        // The key includes lastID, so each paging position gets its own cache entry.
        await CacheManager.Instance.GetCacheThenServiceValue<List<NotificationMessageModel>>("UserService|GetAdditionalNotificationMessages|" + deviceId + "|" + lastID, async () => await GetAdditionalNotificationMessagesAsync(deviceId, lastID), resultMethod);
    }

    public async Task GetUserLoyaltyPoints(Action<UserLoyaltyModel> resultMethod)
    {
        // The key carries no user or device part, so the same entry is used for every call
        // regardless of session.
        await CacheManager.Instance.GetCacheThenServiceValue("UserService|GetUserLoyaltyPoints", async () => await GetUserLoyaltyPointsAsync(), resultMethod);
    }

    public async Task<ExchangeResult<ConnectUsersModel>> GetConnectUsers()
    {
        // This passes an empty anonymous object as the request data and is not cached.
        return await _ExchangeService.Get<ConnectUsersModel>(GetBaseResource() + "/GetConnectUsers", new { });
    }

    public async Task<ExchangeResult<ResultModel>> ConnectUser(string code)
    {
        var data = new { Code = code };
        return await _ExchangeService.Get<ResultModel>(GetBaseResource() + "/ConnectUser", data);
    }

    private async Task<ExchangeResult<UserModel>> GetUserDataAsync(int appId, string userId)
    {
        var data = new { AppId = appId, UserId = userId };
        // This uses ConnectionMissingAction.ConnectionMessage, unlike the update posts, which use
        // InternetConnectionPage.
        var result = await _ExchangeService.Post<UserModel>(GetBaseResource() + "/GetUserData", data, ConnectionMissingAction.ConnectionMessage, true);
        
        return result;
    }

    private async Task<ExchangeResult<List<NotificationMessageModel>>> GetNotificationMessagesAsync(string deviceGuid)
    {
        var data = new { DeviceGuid = deviceGuid };
        return await _ExchangeService.Get<List<NotificationMessageModel>>(GetBaseResource() + "/GetOSNotificationMessages", data);
    }

    private async Task<ExchangeResult<List<NotificationMessageModel>>> GetAdditionalNotificationMessagesAsync(string deviceGuid, int lastID)
    {
        var data = new { DeviceGuid = deviceGuid, LastID = lastID };
        return await _ExchangeService.Get<List<NotificationMessageModel>>(GetBaseResource() + "/GetAdditionalOSNotificationMessages", data);
    }

    private async Task<ExchangeResult<UserLoyaltyModel>> GetUserLoyaltyPointsAsync()
    {
        return await _ExchangeService.Get<UserLoyaltyModel>(GetBaseResource() + "/GetUserLoyaltyPoints", new { });
    }

    private string GetDeviceId()
    {
        return _Session.OneSignal?.UserID;
    }

    public async Task<ExchangeResult<bool>> UpdateUser(UserUpdateModel model)
    {
        // This posts directly and changes no cached entry, unlike
        // TimetableService.SaveTeacherHomework.
        var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/UpdateUser", model, ConnectionMissingAction.InternetConnectionPage);

        return result;
    }

    public async Task<ExchangeResult<bool>> UpdateUserPhoto(UserPhotoUpdateModel model)
    {
        var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/UpdateUserPhoto", model, ConnectionMissingAction.InternetConnectionPage);

        return result;
    }

}

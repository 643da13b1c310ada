/*
 * Sends class-message requests to a REST client under "api/ClassMessage" and keeps locally cached
 * message lists in step with successful writes. Reads go through CacheManager: the main list uses
 * GetServiceOrCacheValue, and the additional page uses GetCacheThenServiceValue with the caller's
 * callback. CreateMessage, EditMessage, PublishMessage, DeleteMessage and ChangeReaction post to
 * the server first, and only when the reply signals success does a private helper load every
 * matching cached ClassMessageData, patch it and write it back. Helper exceptions go to Sentry and
 * are not rethrown, so the caller still gets the server result.
 */
using System.Reactive.Linq;

using Akavache;

using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

using Sentry;

namespace SchoolApp.RestService;

public class ClassMessageService : IClassMessageService
{
    /// <summary>
    /// The main list is cached under this prefix plus the class ID, e.g. class 7 gives
    /// "ClassMessageService|GetClassMessages|7"; the cache helpers find entries by matching this
    /// prefix.
    /// </summary>
    private const string ClassMessagesCacheKey = "ClassMessageService|GetClassMessages|";
    /// <summary>
    /// Additional pages are cached under this prefix, the class ID, "|" and lastTicks, e.g. class 7
    /// at ticks 100 gives "...GetAdditionalClassMessages|7|100", so each class and tick position
    /// has its own entry.
    /// </summary>
    private const string AdditionalClassMessagesCacheKey = "ClassMessageService|GetAdditionalClassMessages|";

    /// <summary>
    /// Injected through the constructor; every server request in the class goes through it.
    /// </summary>
    private readonly IRestServiceClient _ExchangeService;

    private string GetBaseResource()
    {
        return "api/ClassMessage";
    }

    public ClassMessageService(
        IRestServiceClient exchangeService)
    {
        _ExchangeService = exchangeService;
    }

    /// <summary>
    /// Hands the cache key and a fetch delegate to CacheManager and passes whatever content comes
    /// back to resultMethod once; a null callback is skipped.
    /// </summary>
    public async Task GetClassMessages(int classID, Action<ClassMessageData> resultMethod)
    {
        ClassMessageData content = await CacheManager.Instance.GetServiceOrCacheValue(ClassMessagesCacheKey + classID, async () =>
        {
            return await GetClassMessagesAsync(classID);
        });

        resultMethod?.Invoke(content);
    }

    /// <summary>
    /// Unlike GetClassMessages, the callback is handed into CacheManager rather than invoked here.
    /// </summary>
    public async Task GetAdditionalClassMessages(int classID, long lastTicks, Action<ClassMessageData> resultMethod)
    {
        await CacheManager.Instance.GetCacheThenServiceValue(AdditionalClassMessagesCacheKey + classID + "|" + lastTicks, async () =>
        {
            return await GetAdditionalClassMessagesAsync(classID, lastTicks);
        }, resultMethod, true);
    }

    /// <summary>
    /// Posts the class ID and timestamp as parameters; no cached list is changed after this call.
    /// </summary>
    public async Task<ExchangeResult<bool>> ChangeStatus(int classId, long timestamp)
    {
        var result = await _ExchangeService.PostAsParams<bool>(GetBaseResource() + "/ChangeStatus", new
        {
            classId,
            timestamp
        }, ConnectionMissingAction.InternetConnectionPage, false, 1);

        return result;
    }

    public async Task<ExchangeResult<int>> CreateMessage(ClassMessageEditModel model)
    {
        var result = await _ExchangeService.Post<int>(GetBaseResource() + "/CreateMessage", model, ConnectionMissingAction.InternetConnectionPage, false, 1);

        // The server replies with the new message ID; a positive ID counts as success and becomes
        // the ID of the locally inserted message, while a null result or an ID of 0 or less leaves
        // the cache untouched.
        if (result?.Content > 0)
        {
            await CreateMessageCache(model, result.Content);
        }

        return result;
    }

    public async Task<ExchangeResult<bool>> EditMessage(ClassMessageEditModel model)
    {
        var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/EditMessage", model, ConnectionMissingAction.InternetConnectionPage, false, 1);

        // A null result or false content counts as failure, so the cache is only patched on a
        // confirmed true.
        if (result?.Content ?? false)
        {
            await EditMessageCache(model);
        }

        return result;
    }

    public async Task<ExchangeResult<bool>> PublishMessage(ClassMessagePublishModel model)
    {
        var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/PublishMessage", model, ConnectionMissingAction.InternetConnectionPage, false, 1);

        if (result?.Content ?? false)
        {
            await PublishMessageCache(model);
        }

        return result;
    }

    public async Task<ExchangeResult<bool>> DeleteMessage(ClassMessageDeleteModel model)
    {
        var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/DeleteMessage", model, ConnectionMissingAction.InternetConnectionPage, false, 1);

        if (result?.Content ?? false)
        {
            await DeleteMessageCache(model);
        }

        return result;
    }

    public async Task<ExchangeResult<ClassMessageChangeReactionResultModel>> ChangeReaction(ClassMessageChangeReactionModel model)
    {
        var result = await _ExchangeService.Post<ClassMessageChangeReactionResultModel>(GetBaseResource() + "/ChangeReaction", model, ConnectionMissingAction.InternetConnectionPage, false, 1);

        // Any non-null content counts as success; the cache is then patched from the request
        // model, not from the returned content.
        if (result?.Content is not null)
        {
            await ChangeReactionCache(model);
        }

        return result;
    }


    #region [- NON PUBLICS -]

    /// <summary>
    /// Reads use ConnectionMissingAction.ConnectionMessage, while the writes above use
    /// InternetConnectionPage.
    /// </summary>
    private async Task<ExchangeResult<ClassMessageData>> GetClassMessagesAsync(int classID)
    {
        return await _ExchangeService.Get<ClassMessageData>(GetBaseResource() + "/GetClassMessages", new
        {
            classID
        }, ConnectionMissingAction.ConnectionMessage, false, 1);
    }

    private async Task<ExchangeResult<ClassMessageData>> GetAdditionalClassMessagesAsync(int classID, long lastTicks)
    {
        return await _ExchangeService.Get<ClassMessageData>(GetBaseResource() + "/GetAdditionalClassMessages", new
        {
            classId = classID,
            lastTicks
        }, ConnectionMissingAction.ConnectionMessage, false, 1);
    }

    private async Task ChangeReactionCache(ClassMessageChangeReactionModel model)
    {
        try
        {
            var userID = AccountManager.Instance.CurrentUser.ID;
            var cache = CacheManager.Instance.Cache.Value;
            // Matching both prefixes for every class is needed because the message is found by its
            // ID, not by class; ToList below takes a snapshot of the keys before any entry is
            // written back.
            var keys = (await cache.GetAllKeys()).Where(x => x.Contains(ClassMessagesCacheKey) || x.Contains(AdditionalClassMessagesCacheKey));

            foreach (var key in keys.ToList())
            {
                var data = await cache.GetObject<ClassMessageData>(key);
                if (data?.Messages is not null)
                {
                    var message = data.Messages.FirstOrDefault(x => x.ID == model.MessageID);
                    if (message is not null)
                    {
                        // Records whether the user had picked the requested reaction before it is
                        // cleared. Example: user 5 on reaction 2 requests 2, so wasSelected is
                        // true and the user ends with no reaction; requesting 3 instead moves the
                        // user from 2 to 3.
                        var wasSelected = message.Reactions.FirstOrDefault(x => x.ReactionID == model.Reaction)?.SelectedUsers.Contains(userID) == true;

                        // Drop this user from every reaction first, so that after the next step
                        // the user is listed under one reaction only: the one in the request,
                        // unless the user had chosen it already, which takes it back as on the server.
                        message.Reactions.ForEach(x => x.SelectedUsers = x.SelectedUsers.Where(u => u != userID).ToList());

                        if (!wasSelected)
                            message.Reactions.FirstOrDefault(x => x.ReactionID == model.Reaction).SelectedUsers.Add(userID);

                        // Written back for each key holding the message, so the main list and any
                        // additional pages all show the same reactions.
                        await cache.InsertObject(key, data);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception ends the loop, so keys after the failing one keep their old data; it
            // is reported and not rethrown.
            SentrySdk.CaptureException(ex);
        }
    }

    private async Task CreateMessageCache(ClassMessageEditModel model, int id)
    {
        try
        {
            var cache = CacheManager.Instance.Cache.Value;
            // EndsWith on the main key keeps class 1 from matching class 12's "...|12", and the
            // trailing "|" on the additional prefix does the same for pages, e.g. "...|1|" is not
            // found in "...|12|100".
            var keys = (await cache.GetAllKeys()).Where(x => x.EndsWith(ClassMessagesCacheKey + model.ClassID) || x.Contains(AdditionalClassMessagesCacheKey + model.ClassID + "|"));

            foreach (var key in keys.ToList())
            {
                var data = await cache.GetObject<ClassMessageData>(key);
                if (data?.Messages is not null)
                {
                    // The first cached message serves as a template for the reaction set: IDs and
                    // names are copied with no selected users, and an empty list is used when
                    // there is no message or no reactions.
                    var message = data.Messages.FirstOrDefault();
                    var reactions = message?.Reactions?.Select(x => new ClassMessageReactionModel()
                    {
                        ReactionID = x.ReactionID,
                        ReactionName = x.ReactionName,
                        SelectedUsers = []
                    }).ToList() ?? [];

                    // The new message goes in at index 0, carries the server ID and the current
                    // user's name, and is marked Sent.
                    data.Messages.Insert(0, new()
                    {
                        CreatedDate = DatetimeHelper.GetTimeZoneNowTime(),
                        Files = model.Files,
                        ID = id,
                        Reactions = reactions,
                        Message = model.Message,
                        IsLesson = false,
                        Photos = model.Photos,
                        Status = ClassMessageStatus.Sent,
                        Videos = model.Videos,
                        Sender = AccountManager.Instance.CurrentUser.FullName
                    });

                    // Keeps the list at 20 entries from the front; e.g. 20 cached plus 1 new gives
                    // 21, so the last one is dropped.
                    if (data.Messages.Count > 20)
                        data.Messages = data.Messages.Take(20).ToList();
                    await cache.InsertObject(key, data);
                }
            }
        }
        catch (Exception ex)
        {
            // Reported and swallowed, so a failed cache update never changes the ID returned by
            // CreateMessage.
            SentrySdk.CaptureException(ex);
        }
    }

    private async Task EditMessageCache(ClassMessageEditModel model)
    {
        try
        {
            var cache = CacheManager.Instance.Cache.Value;
            var keys = (await cache.GetAllKeys()).Where(x => x.Contains(ClassMessagesCacheKey) || x.Contains(AdditionalClassMessagesCacheKey));

            foreach (var key in keys.ToList())
            {
                var data = await cache.GetObject<ClassMessageData>(key);
                if (data?.Messages is not null)
                {
                    var message = data.Messages.FirstOrDefault(x => x.ID == model.ID);

                    if (message is not null)
                    {
                        // Only fields flagged as changed are copied, so unflagged fields keep
                        // their cached values whatever the model carries.
                        if (model.IsMessageChanged)
                            message.Message = model.Message;
                        if (model.IsPhotoChanged)
                            message.Photos = model.Photos;
                        if (model.IsVideoChanged)
                            message.Videos = model.Videos;
                        if (model.IsFileChanged)
                            message.Files = model.Files;

                        // Each cached list holding the message is rewritten, so every page that
                        // shows it sees the edit.
                        await cache.InsertObject(key, data);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            SentrySdk.CaptureException(ex);
        }
    }

    private async Task PublishMessageCache(ClassMessagePublishModel model)
    {
        try
        {
            var cache = CacheManager.Instance.Cache.Value;
            var keys = (await cache.GetAllKeys()).Where(x => x.Contains(ClassMessagesCacheKey) || x.Contains(AdditionalClassMessagesCacheKey));

            foreach (var key in keys.ToList())
            {
                var data = await cache.GetObject<ClassMessageData>(key);
                if (data?.Messages is not null)
                {
                    var message = data.Messages.FirstOrDefault(x => x.ID == model.ID);

                    if (message is not null)
                    {
                        // A published message becomes Sent and takes the device's local time as
                        // its creation date.
                        message.Status = ClassMessageStatus.Sent;
                        message.CreatedDate = DateTime.Now;
                        await cache.InsertObject(key, data);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            SentrySdk.CaptureException(ex);
        }
    }

    private async Task DeleteMessageCache(ClassMessageDeleteModel model)
    {
        try
        {
            var cache = CacheManager.Instance.Cache.Value;
            var keys = (await cache.GetAllKeys()).Where(x => x.Contains(ClassMessagesCacheKey) || x.Contains(AdditionalClassMessagesCacheKey));

            foreach (var key in keys.ToList())
            {
                var data = await cache.GetObject<ClassMessageData>(key);
                if (data?.Messages is not null)
                {
                    var message = data.Messages.FirstOrDefault(x => x.ID == model.ID);

                    if (message is not null)
                    {
                        // Removes only the first entry with this ID from each cached list, then
                        // writes that list back.
                        data.Messages.Remove(message);

                        await cache.InsertObject(key, data);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Reported and swallowed, so DeleteMessage still returns the server's true even if the
            // cache was only partly updated.
            SentrySdk.CaptureException(ex);
        }
    }

    #endregion [- NON PUBLICS -]
}

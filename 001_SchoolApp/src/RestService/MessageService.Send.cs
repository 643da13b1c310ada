/*
 * Wraps the server calls that send a text message, send files and edit a message, and after each
 * success copies the change into the cached message lists. Text and file sends succeed when the
 * server returns a positive ID, which becomes the ID of a message built locally. An edit needs a
 * true reply. A new message goes to the front of the first-page list for its conversation, and
 * that list is cut to 20 entries. An edit changes the text in every cached list holding the ID.
 * Cache errors go to Sentry only.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using System.Reactive.Linq;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
namespace SchoolApp.RestService;
public partial class MessageService
{
    public async Task<ExchangeResult<int>> SendGroupMessage(SendMessageModel model)
    {
        var result = await _ExchangeService.Post<int>($"{GetBaseResource()}/SendMessage", model, ConnectionMissingAction.InternetConnectionPage);

        // A null result makes the lifted comparison false, as do an ID of 0 or below, so
        // result.Content below is read only after a positive ID.
        if (result?.Content > 0)
        {
            await SendGroupMessageCache(model, result.Content);
        }

        return result;
    }

    public async Task<ExchangeResult<int>> SendGroupMessageFiles(SendMessageFilesModel model)
    {
        var result = await _ExchangeService.Post<int>($"{GetBaseResource()}/SendMessageFiles", model, ConnectionMissingAction.InternetConnectionPage);

        if (result?.Content > 0)
        {
            await SendGroupMessageFilesCache(model, result.Content);
        }

        return result;
    }

    public async Task<ExchangeResult<bool>> UpdateGroupMessage(UpdateMessageModel model)
    {
        var result = await _ExchangeService.Post<bool>($"{GetBaseResource()}/UpdateGroupMessage", model, ConnectionMissingAction.InternetConnectionPage);

        if (result?.Content ?? false)
        {
            await UpdateGroupMessageCache(model);
        }

        return result;
    }

    async Task SendGroupMessageCache(SendMessageModel model, int id)
    {
        try
        {
            // The order To then From matches the key built by GetMessageGroupMessages, where To is
            // the selected group and From the sender. Paged keys begin with "GetAdditional", so
            // this search does not update them.
            var keys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).ToList()
                .Where(x => x.Contains($"MessageService|GetMessageGroupMessages|{model.MessageGroupoToID}|{model.MessageGroupFromID}"));

            foreach (var key in keys)
            {
                var target = await CacheManager.Instance.Cache.Value.GetObject<List<UserMessageViewModel>>(key);

                if (target is not null)
                {
                    // Index 0 treats the cached list as newest-first. The time comes from
                    // DatetimeHelper, not from the server.
                    target.Insert(0, new UserMessageViewModel
                    {
                        CreatedDate = DatetimeHelper.GetTimeZoneNowTime(),
                        Files = null,
                        ID = id,
                        IsReceived = false,
                        Message = model.Message,
                        MessageStatus = MessageStatus.Sent,
                        MessageType = MessageType.Message,
                        Sender = AccountManager.Instance.CurrentUser.FullName
                    });

                    // For example, a cached list of 20 grows to 21 after the insert and is cut
                    // back to its first 20, which drops the oldest entry.
                    if (target.Count > 20)
                    {
                        target = target.Take(20).ToList();
                    }

                    await CacheManager.Instance.Cache.Value.InsertObject(key, target);
                }
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }

    async Task SendGroupMessageFilesCache(SendMessageFilesModel model, int id)
    {
        try
        {
            var keys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).ToList()
                .Where(x => x.Contains($"MessageService|GetMessageGroupMessages|{model.MessageGroupoToID}|{model.MessageGroupFromID}"));

            foreach (var key in keys)
            {
                var target = await CacheManager.Instance.Cache.Value.GetObject<List<UserMessageViewModel>>(key);

                if (target is not null)
                {
                    // This matches the text send, except that Files and MessageType come from the
                    // request.
                    target.Insert(0, new UserMessageViewModel
                    {
                        CreatedDate = DatetimeHelper.GetTimeZoneNowTime(),
                        Files = model.Files,
                        ID = id,
                        IsReceived = false,
                        Message = model.Message,
                        MessageStatus = MessageStatus.Sent,
                        MessageType = model.MessageType,
                        Sender = AccountManager.Instance.CurrentUser.FullName
                    });

                    if (target.Count > 20)
                    {
                        target = target.Take(20).ToList();
                    }

                    await CacheManager.Instance.Cache.Value.InsertObject(key, target);
                }
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }

    async Task UpdateGroupMessageCache(UpdateMessageModel model)
    {
        try
        {
            var keys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).ToList()
                .Where(x => x.Contains("GetMessageGroupMessages"));

            foreach (var key in keys)
            {
                var list = await CacheManager.Instance.Cache.Value.GetObject<List<UserMessageViewModel>>(key);

                if (list != null)
                {
                    var item = list.FirstOrDefault(x => x.ID == model.MessageID);

                    if (item != null)
                    {
                        // Only the text changes; CreatedDate and the other fields keep their
                        // cached values.
                        item.Message = model.Message;
                        await CacheManager.Instance.Cache.Value.InsertObject(key, list);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }
}

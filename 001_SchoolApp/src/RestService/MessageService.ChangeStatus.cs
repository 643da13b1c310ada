/*
 * Posts a status change for the conversation between two message groups and, when the server
 * answers true, marks the matching cached messages as Seen. Every cached GetMessageGroupData entry
 * is scanned for groups whose ID matches either side of the pair. Inside those groups, only
 * messages sent from the first group to the second are changed, and an entry is written back only
 * if one of its messages changed. Cache errors go to Sentry and do not affect the returned result.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using System.Reactive.Linq;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
namespace SchoolApp.RestService;
public partial class MessageService
{
    public async Task<ExchangeResult<bool>> ChangeStatus(int messageGroupFromId, int messageGroupToId)
    {
        var result = await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/ChangeStatus", new { messageGroupFromId, messageGroupToId }, ConnectionMissingAction.InternetConnectionPage);

        // A null result or a false reply skips the cache update.
        if (result?.Content ?? false)
        {
            await ChangeStatusCache(messageGroupFromId, messageGroupToId);
        }

        return result;
    }

    async Task ChangeStatusCache(int messageGroupFromId, int messageGroupToId)
    {
        try
        {
            var keys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).ToList()
                .Where(x => x.Contains("MessageService|GetMessageGroupData"));

            foreach (var key in keys)
            {
                var target = await CacheManager.Instance.Cache.Value.GetObject<MessageGroupListModel>(key);
                var save = false;
                if (target?.MessageGroupModels is not null)
                {
                    foreach (var model in target.MessageGroupModels)
                    {
                        // A group matching either ID is searched, but the message check below
                        // limits the change to the from-to direction.
                        if ((model as MessageGroupSimpleModel).MessageGroupID == messageGroupFromId || (model as MessageGroupSimpleModel).MessageGroupID == messageGroupToId)
                        {
                            foreach (var message in model.MessageModels)
                            {
                                if (message.MessageGroupFromID == messageGroupFromId && message.MessageGroupToID == messageGroupToId)
                                {
                                    message.MessageStatus = MessageStatus.Seen;
                                    save = true;
                                }
                            }
                        }
                    }
                }

                // The save flag avoids rewriting entries that held no matching message.
                if (save)
                {
                    await CacheManager.Instance.Cache.Value.InsertObject(key, target);
                }
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }
}

/*
 * Posts a group message deletion and, when the server answers true, marks that message as removed
 * in every cached message list rather than taking it out of the list. Any key containing
 * GetMessageGroupMessages matches, so both first-page and paged entries are covered. Cache errors
 * go to Sentry only.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using System.Reactive.Linq;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
namespace SchoolApp.RestService;
public partial class MessageService
{
    public async Task<ExchangeResult<bool>> DeleteGroupMessage(DeleteMessageModel model)
    {
        var result = await _ExchangeService.Post<bool>($"{GetBaseResource()}/DeleteGroupMessage", model, ConnectionMissingAction.InternetConnectionPage);

        if (result?.Content ?? false)
        {
            await DeleteGroupMessageCache(model);
        }

        return result;
    }

    async Task DeleteGroupMessageCache(DeleteMessageModel model)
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
                        // The message stays in the list with IsRemoved set; only lists that hold
                        // the ID are written back.
                        item.IsRemoved = true;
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

/*
 * Posts a reaction change to the server and, when the reply carries content, patches every cached
 * message list so the current user's reaction on that message acts as a toggle. The cache pass
 * first removes the user from all reactions on the message. It then adds the user back to the
 * chosen reaction only if they had not already selected it. Choosing the same reaction twice
 * clears it, while choosing a different one moves the selection. Cache failures are sent to Sentry
 * and never reach the caller, who gets the server result unchanged.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using System.Reactive.Linq;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
namespace SchoolApp.RestService;
public partial class MessageService
{
    public async Task<ExchangeResult<MessageChangeReactionResultModel>> ChangeReaction(MessageChangeReactionModel model)
    {
        // The cache is changed only when Content is not null; a null result or empty content is
        // returned untouched.
        var result = await _ExchangeService.Post<MessageChangeReactionResultModel>($"{GetBaseResource()}/ChangeReaction", model, ConnectionMissingAction.InternetConnectionPage);
        if (result?.Content is not null)
        {
            await ChangeReactionCache(model);
        }
        return result;
    }
    async Task ChangeReactionCache(MessageChangeReactionModel model)
    {
        try
        {
            var userName = AccountManager.Instance.CurrentUser.FullName;

            // Both prefixes are needed because the first-page keys and the paged keys built in
            // MessageService each hold their own copy of a message.
            var keys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).ToList()
                .Where(x => x.StartsWith("MessageService|GetMessageGroupMessages|") || x.StartsWith("GetAdditionalMessageGroupMessages|GetMessageGroupMessages|"));

            foreach (var key in keys)
            {
                var list = await CacheManager.Instance.Cache.Value.GetObject<List<UserMessageViewModel>>(key);

                if (list != null)
                {
                    var item = list.FirstOrDefault(m => m.ID == model.MessageID);

                    if (item != null && item.Reactions != null)
                    {
                        // This is captured before the loop below removes the user from every
                        // reaction. For example, if the user already chose reaction 3 and sends 3
                        // again, wasSelected is true and the user is not added back.
                        var wasSelected = item.Reactions.FirstOrDefault(r => r.ReactionID == model.Reaction)?.SelectedUsers?.Contains(userName) == true;

                        foreach (var reaction in item.Reactions)
                        {
                            // A null SelectedUsers becomes an empty list here, so the later Add on
                            // the chosen reaction never meets null.
                            var users = reaction.SelectedUsers?.Where(u => u != userName).ToList();

                            users ??= new List<string>();
                            reaction.SelectedUsers = users;
                        }

                        var remove = item.Reactions.FirstOrDefault(r => r.ReactionID == model.Reaction);
                        if (remove != null)
                        {
                            var isSelected = true;

                            // Uses the selection from before the strip above, so tapping the same
                            // reaction again removes it from the cache.
                            if (wasSelected)
                            {
                                isSelected = false;
                            }

                            if (isSelected)
                            {
                                remove.SelectedUsers.Add(userName);
                            }

                            // The list is saved only when the chosen reaction exists on the cached
                            // item; otherwise the in-memory changes are dropped.
                            await CacheManager.Instance.Cache.Value.InsertObject(key, list);
                        }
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

/*
 * Wraps the chat endpoints of a REST client and keeps a local Akavache cache in step with them.
 * The reads hand CacheManager a cache key and a delegate that fetches from the server, and the
 * caller's callback receives the result. The writes post to the server first, and only when the
 * reply signals success do they patch every matching cached list in place. The cache keys are
 * built as "ChatService|Method|args", and the patch helpers find their entries by matching those
 * same strings against all cache keys.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using Akavache;
using System.Reactive.Linq;
using SchoolApp.Base.Helpers;
using SchoolApp.Shared.Helpers;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService;

public class ChatService : IChatService
{
    #region Constructors

    /// <summary>
    /// The client is stored once and shared by every request, so any base address or auth it
    /// carries applies to all chat calls.
    /// </summary>
    public ChatService(IRestServiceClient exchangeService)
    {
        _ExchangeService = exchangeService;
    }

    #endregion

    #region Private fields

    private readonly IRestServiceClient _ExchangeService;

    /// <summary>
    /// Each route is this prefix plus a method name taken through nameof, so renaming a public
    /// method changes both its URL and its cache key.
    /// </summary>
    private string GetBaseResource()
    {
        return "api/ChatMessage";
    }

    #endregion

    #region IChatService implementation

    public async Task GetChatList(Action<ChatListModel> resultMethod)
    {
        // The key has no arguments, so all chat list reads share one cache entry,
        // "ChatService|GetChatList", which ChangeStatusCache later patches.
        await CacheManager.Instance.GetCacheThenServiceValue<ChatListModel>($"{nameof(ChatService)}|{nameof(GetChatList)}",
            async () => await GetChatListAsync(), resultMethod);
    }

    public async Task GetChatMessages(int selectedChatID, Action<List<ChatMessageModel>> resultMethod)
    {
        // Gives each chat its own entry, for example "ChatService|GetChatMessages|7".
        // SendChatMessageCache depends on the key ending exactly in the chat ID.
        await CacheManager.Instance.GetCacheThenServiceValue($"{nameof(ChatService)}|{nameof(GetChatMessages)}|{selectedChatID}",
            async () => await GetChatMessagesAsync(selectedChatID), resultMethod);
    }

    public async Task GetAdditionalChatMessages(int selectedChatID, int lastID, Action<List<ChatMessageModel>> resultMethod)
    {
        // Each (chat, lastID) pair is cached separately, for example
        // "ChatService|GetAdditionalChatMessages|7|120". Update, delete and reaction patches reach
        // these pages, but sends do not.
        await CacheManager.Instance.GetCacheThenServiceValue($"{nameof(ChatService)}|{nameof(GetAdditionalChatMessages)}|{selectedChatID}|{lastID}",
            async () => await GetAdditionalChatMessagesAsync(selectedChatID, lastID), resultMethod);
    }

    private async Task<ExchangeResult<ChatListModel>?> GetChatListAsync()
    {
        // Sends an empty anonymous object because the list call takes no parameters.
        return await _ExchangeService.Get<ChatListModel>($"{GetBaseResource()}/{nameof(GetChatList)}", new { });
    }

    private async Task<ExchangeResult<List<ChatMessageModel>>?> GetChatMessagesAsync(int selectedChatID)
    {
        // The property name selectedChatID is passed as written, so renaming it changes the
        // parameter the server receives.
        return await _ExchangeService.Get<List<ChatMessageModel>>($"{GetBaseResource()}/{nameof(GetChatMessages)}",
            new { selectedChatID = selectedChatID });
    }

    private async Task<ExchangeResult<List<ChatMessageModel>>?> GetAdditionalChatMessagesAsync(int selectedChatID, int lastID)
    {
        return await _ExchangeService.Get<List<ChatMessageModel>>($"{GetBaseResource()}/{nameof(GetAdditionalChatMessages)}",
            new { selectedChatID = selectedChatID, lastID = lastID });
    }

    /// <summary>
    /// A positive Content is read as the ID of the new message and is stored with the cached copy.
    /// A null result makes the lifted comparison false, so the cache is left alone.
    /// </summary>
    public async Task<ExchangeResult<int>> SendChatMessage(SendChatMessageModel model)
    {
        var result = await _ExchangeService.Post<int>($"{GetBaseResource()}/{nameof(SendChatMessage)}", model);
        if (result?.Content > 0) 
            await SendChatMessageCache(model, result.Content);
        return result;
    }

    public async Task<ExchangeResult<bool>> UpdateChatMessage(UpdateChatMessageModel model)
    {
        // Only an explicit true from the server triggers the cache edit. False or a null result
        // leaves cached messages untouched.
        var result = await _ExchangeService.Post<bool>($"{GetBaseResource()}/{nameof(UpdateChatMessage)}", model);
        if (result?.Content == true)
            await UpdateChatMessageCache(model);
        return result;
    }

    public async Task<ExchangeResult<bool>> DeleteChatMessage(DeleteChatMessageModel model)
    {
        // The cache is patched only after the server confirms the delete, so a failed call cannot
        // hide a message locally.
        var result = await _ExchangeService.Post<bool>($"{GetBaseResource()}/{nameof(DeleteChatMessage)}", model);
        if (result?.Content == true)
            await DeleteChatMessageCache(model);
        return result;
    }

    public async Task<ExchangeResult<int>> SendChatMessageFiles(SendChatMessageFilesModel model)
    {
        // Same success rule as SendChatMessage. The returned ID becomes the cached entry's ID,
        // together with the files and type from the request.
        var result = await _ExchangeService.Post<int>($"{GetBaseResource()}/{nameof(SendChatMessageFiles)}", model);
        if (result?.Content > 0)
            await SendChatMessageFilesCache(model, result.Content);
        return result;
    }

    public async Task<ExchangeResult<bool>> ChangeStatus(int chatId, int messageId)
    {
        // Sends chatId and messageId through PostAsParams instead of a body model. Its cache patch
        // uses only chatId.
        var result = await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/{nameof(ChangeStatus)}",
            new { chatId, messageId });
        if (result?.Content == true)
            await ChangeStatusCache(chatId, messageId);
        return result;
    }

    public async Task<ExchangeResult<ChatMessageChangeReactionResultModel>> ChangeReaction(ChatMessageChangeReactionModel model)
    {
        var result = await _ExchangeService.Post<ChatMessageChangeReactionResultModel>($"{GetBaseResource()}/{nameof(ChangeReaction)}", model);
        // Any non-null reply counts as success. The cache is then edited from the request model,
        // not from the returned result.
        if (result?.Content != null)
            await ChangeReactionCache(model);
        return result;
    }

    #endregion

    #region Cache Methods

    /// <summary>
    /// Like every cache helper here, any exception is sent to Sentry and swallowed, so a cache
    /// failure never fails the server call that already succeeded.
    /// </summary>
    private async Task ChangeStatusCache(int chatId, int messageId)
    {
        try
        {
            // Contains matches the single chat list key. The key list is materialised before the
            // loop, and entries are rewritten inside it.
            var allKeys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).Where(x => x.Contains($"{nameof(ChatService)}|{nameof(GetChatList)}")).ToList();
            foreach (var key in allKeys)
            {
                var chatList = await CacheManager.Instance.Cache.Value.GetObject<ChatListModel>(key);
                bool change = false;
                if (chatList?.ChatModels is not null)
                {
                    foreach (var item in chatList.ChatModels)
                    {
                        // Every chat entry with this ID is marked received, not one message. If
                        // nothing matches, the entry is not rewritten.
                        if (item.ChatID == chatId)
                        {
                            item.IsReceived = true;
                            change = true;
                        }
                    }
                }
                if (change)
                    await CacheManager.Instance.Cache.Value.InsertObject(key, chatList);
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }
    
    private async Task SendChatMessageCache(SendChatMessageModel model, int id)
    {
        try
        {
            // EndsWith ties the match to this exact chat. For chat 5 the pattern
            // "...|GetChatMessages|5" does not match "...|GetChatMessages|15", and additional
            // pages never match because their keys end in "|lastID".
            var allKeys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).Where(x => x.EndsWith($"{nameof(ChatService)}|{nameof(GetChatMessages)}|{model.ChatID}")).ToList();
            foreach (var key in allKeys)
            {
                var messageList = await CacheManager.Instance.Cache.Value.GetObject<List<ChatMessageModel>>(key);
                if (messageList is not null)
                {
                    // The new message goes to index 0, the position this cache treats as newest.
                    // It is built locally with the current user and time because the server
                    // returned only its ID.
                    messageList.Insert(0, new ChatMessageModel
                    {
                        CreatedDate = DatetimeHelper.GetTimeZoneNowTime(),
                        Files = null,
                        ID = id,
                        IsReceived = false,
                        Message = model.Message,
                        MessageStatus = MessageStatus.Send,
                        MessageType = MessageType.Text,
                        UserFullName = AccountManager.Instance.CurrentUser.FullName,
                        UserID = AccountManager.Instance.CurrentUser.ID
                    });
                    // Caps the cached first page at 20. With 20 cached, the insert makes 21 and
                    // Take(20) drops the last entry.
                    if (messageList.Count > 20)
                    {
                        messageList = messageList.Take(20).ToList();
                    }
                    await CacheManager.Instance.Cache.Value.InsertObject(key, messageList);
                }
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }

    private async Task SendChatMessageFilesCache(SendChatMessageFilesModel model, int id)
    {
        try
        {
            // Uses the same key match as SendChatMessageCache, so only the first-page cache of
            // this chat receives the file message.
            var allKeys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).Where(x => x.EndsWith($"{nameof(ChatService)}|{nameof(GetChatMessages)}|{model.ChatID}")).ToList();
            foreach (var key in allKeys)
            {
                var messageList = await CacheManager.Instance.Cache.Value.GetObject<List<ChatMessageModel>>(key);
                if (messageList is not null)
                {
                    // Unlike the text case, Files and MessageType come from the request, so an
                    // attachment shows with its real type.
                    messageList.Insert(0, new ChatMessageModel
                    {
                        CreatedDate = DatetimeHelper.GetTimeZoneNowTime(),
                        Files = model.Files,
                        ID = id,
                        IsReceived = false,
                        Message = model.Message,
                        MessageStatus = MessageStatus.Send,
                        MessageType = model.MessageType,
                        UserFullName = AccountManager.Instance.CurrentUser.FullName,
                        UserID = AccountManager.Instance.CurrentUser.ID
                    });
                    if (messageList.Count > 20)
                    {
                        messageList = messageList.Take(20).ToList();
                    }
                    await CacheManager.Instance.Cache.Value.InsertObject(key, messageList);
                }
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }
    private async Task UpdateChatMessageCache(UpdateChatMessageModel model)
    {
        try
        {
            // Checks both first pages and additional pages because the same message ID may be
            // cached under several keys. A key is rewritten only when it holds that message.
            var allKeys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).Where(x => x.Contains($"{nameof(ChatService)}|{nameof(GetChatMessages)}") || x.Contains($"{nameof(ChatService)}|{nameof(GetAdditionalChatMessages)}")).ToList();
            foreach (var key in allKeys)
            {
                var messageList = await CacheManager.Instance.Cache.Value.GetObject<List<ChatMessageModel>>(key);
                if (messageList is not null)
                {
                    var message = messageList.FirstOrDefault(x => x.ID == model.MessageID);
                    if (message is not null)
                    {
                        // Only the first message with the matching ID is edited. Other fields such
                        // as date and status stay as cached.
                        message.Message = model.Message;
                        await CacheManager.Instance.Cache.Value.InsertObject(key, messageList);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }

    private async Task DeleteChatMessageCache(DeleteChatMessageModel model)
    {
        try
        {
            // Searches the same key set as UpdateChatMessageCache.
            var allKeys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).Where(x => x.Contains($"{nameof(ChatService)}|{nameof(GetChatMessages)}") || x.Contains($"{nameof(ChatService)}|{nameof(GetAdditionalChatMessages)}")).ToList();
            foreach (var key in allKeys)
            {
                var messageList = await CacheManager.Instance.Cache.Value.GetObject<List<ChatMessageModel>>(key);
                if (messageList is not null)
                {
                    var message = messageList.FirstOrDefault(x => x.ID == model.MessageID);
                    if (message is not null)
                    {
                        // The message is flagged instead of removed, so list length and the
                        // 20-item cap in the send helpers are unaffected.
                        message.IsRemoved = true;
                        await CacheManager.Instance.Cache.Value.InsertObject(key, messageList);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }

    /// <summary>
    /// Keeps each user in at most one reaction per message in the cache. The user is first removed
    /// from every reaction, then added to the chosen one unless it had already chosen it, so a
    /// second tap on the same reaction removes it, as on the server.
    /// </summary>
    private async Task ChangeReactionCache(ChatMessageChangeReactionModel model)
    {
        try
        {
            var userName = AccountManager.Instance.CurrentUser.FullName;
            // StartsWith with a trailing "|" limits the search to per-chat message keys for either
            // page type.
            var allKeys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).Where(x => x.StartsWith($"{nameof(ChatService)}|{nameof(GetChatMessages)}|") || x.StartsWith($"{nameof(ChatService)}|{nameof(GetAdditionalChatMessages)}|")).ToList();
            foreach (var key in allKeys)
            {
                var messageList = await CacheManager.Instance.Cache.Value.GetObject<List<ChatMessageModel>>(key);
                bool change = false;
                if(messageList is not null)
                {
                    var message = messageList.FirstOrDefault(m => m.ID == model.MessageID);

                    if(message is not null && message.Reactions is not null)
                    {
                        // Computed before the lists below are cleared, because afterwards the user
                        // is gone from every reaction and this check would always be false.
                        // Example: the user is in reaction 2 and taps 2, so wasSelected is true
                        // and the user is not re-added.
                        var wasSelected = message.Reactions.FirstOrDefault(r => r.ReactionID == model.Reaction)?.SelectedUsers?.Contains(userName) == true;

                        foreach(var reaction in message.Reactions)
                        {
                            // A null SelectedUsers becomes an empty list, so the Add call below
                            // does not throw.
                            reaction.SelectedUsers = reaction.SelectedUsers?.Where(u => u != userName).ToList() ?? new List<string>();
                        }

                        // Looked up again after clearing. If the chosen reaction is missing,
                        // change stays false and the key is not rewritten.
                        var reactionModel = message.Reactions.FirstOrDefault(r => r.ReactionID == model.Reaction);

                        if (reactionModel is not null)
                        {
                            bool add = true;
                            if (wasSelected)
                            {
                                add = false;
                            }
                            if (add)
                            {
                                reactionModel.SelectedUsers.Add(userName);
                            }
                            // Marked even when nothing is added, because removing the user from
                            // the lists is itself a change that must be saved.
                            change = true;
                        }
                    }

                    if (change)
                        await CacheManager.Instance.Cache.Value.InsertObject(key, messageList);
                }
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }

    #endregion
}

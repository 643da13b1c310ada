/*
 * Chat calls: the list and message reads deliver results through callbacks, with
 * GetAdditionalChatMessages keyed by a lastID to load further messages of the selected chat, while
 * every write returns an ExchangeResult task.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IChatService
    {
        Task GetChatList(Action<ChatListModel> resultMethod);
        Task GetChatMessages(int selectedChatID, Action<List<ChatMessageModel>> resultMethod);
        Task GetAdditionalChatMessages(int selectedChatID, int lastID, Action<List<ChatMessageModel>> resultMethod);

        /// <summary>
        /// Sending a message or files yields an int in the ExchangeResult; edits, deletes and
        /// status changes yield a bool.
        /// </summary>
        Task<ExchangeResult<int>> SendChatMessage(SendChatMessageModel model);
        Task<ExchangeResult<bool>> UpdateChatMessage(UpdateChatMessageModel model);
        Task<ExchangeResult<bool>> DeleteChatMessage(DeleteChatMessageModel model);
        Task<ExchangeResult<int>> SendChatMessageFiles(SendChatMessageFilesModel model);
        Task<ExchangeResult<bool>> ChangeStatus(int chatId, int messageId);
        Task<ExchangeResult<ChatMessageChangeReactionResultModel>> ChangeReaction(ChatMessageChangeReactionModel model);
    }
}

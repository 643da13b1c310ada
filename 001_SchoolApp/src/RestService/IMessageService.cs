/*
 * Group message, notification and anonymous message calls. Message reads are keyed by the selected
 * group and the sender group and arrive through callbacks, while GetLatestNotifications and every
 * write return ExchangeResult tasks.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IMessageService
    {
        Task GetMessageGroupMessages(int selectedMessageGroupID, int senderMessageGroupID, Action<List<UserMessageViewModel>> resultMethod);
        /// <summary>
        /// Loads more messages for the same pair of groups, keyed by lastID.
        /// </summary>
        Task GetAdditionalMessageGroupMessages(int selectedMessageGroupID, int senderMessageGroupID, int lastID, Action<List<UserMessageViewModel>> resultMethod);
        /// <summary>
        /// The cache-or-service flag defaults to false, while includeMessageGroupFilter must always
        /// be passed.
        /// </summary>
        Task GetMessageGroupData(bool includeMessageGroupFilter, Action<MessageGroupListModel> resultMethod, bool fetchFromCacheOrService = false);
        Task<ExchangeResult<List<NotificationModel>>> GetLatestNotifications();

        Task<ExchangeResult<int>> SendGroupMessage(SendMessageModel model);
        Task<ExchangeResult<bool>> UpdateGroupMessage(UpdateMessageModel model);
        Task<ExchangeResult<bool>> DeleteGroupMessage(DeleteMessageModel model);
        Task<ExchangeResult<int>> SendGroupMessageFiles(SendMessageFilesModel model);
        Task<ExchangeResult<bool>> SendNotification(SendNotificationModel model);
        Task<ExchangeResult<bool>> SendParentNotificationCallApproval(ParentNotificationCallApprovalModel model);
        Task<ExchangeResult<bool>> ChangeStatus(int messageGroupFromId, int messageGroupToId);
        /// <summary>
        /// Anonymous sending and tracking return result models rather than a bool.
        /// </summary>
        Task<ExchangeResult<SendAnonymousMessageResultModel>> SendAnonymousMessage(AnonymousMessageModel model);
        Task<ExchangeResult<TrackAnonymousMessageResultModel>> TrackAnonymousMessage(TrackAnonymousMessageModel model);
        Task<ExchangeResult<MessageChangeReactionResultModel>> ChangeReaction(MessageChangeReactionModel model);
    }
}

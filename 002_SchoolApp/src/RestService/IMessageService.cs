/*
 * Messaging contract: read a group's messages, send a group message, change one message's status,
 * list recipient groups and load message group data.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IMessageService
    {
        /// <summary>
        /// Takes two group ids, the selected group and the sender's group, and returns the messages
        /// for that pair.
        /// </summary>
        Task<ExchangeResult<List<UserMessageViewModel>>> GetMessageGroupMessages(int selectedMessageGroupID, int senderMessageGroupID);
        
        Task<ExchangeResult<bool>> SendGroupMessage(SendMessageModel model);

        Task<ExchangeResult<bool>> ChangeStatus(int messageId, MessageStatus newStatus);
        
        Task<ExchangeResult<List<UserMessageRecipientModel>>> GetRecipientGroups();

        Task<ExchangeResult<MessageGroupListModel>> GetMessageGroupData(bool includeMessageGroupFilter);
    }
}

/*
 * Client-side proxy for user messages under api/UserMessage. Reads of messages, recipient groups
 * and message group data use Get, sending a message uses Post with the whole SendMessageModel as
 * the body, and a status change uses PostAsParams; each returns the client's ExchangeResult
 * without inspecting it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public class MessageService : IMessageService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/UserMessage";

        }

        public MessageService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }
        public async Task<ExchangeResult<List<UserMessageViewModel>>> GetMessageGroupMessages(int selectedMessageGroupID, int senderMessageGroupID)
        {
            // Both IDs go out in one anonymous object under the parameter names
            // selectedMessageGroupID and senderMessageGroupID.
            return await _ExchangeService.Get<List<UserMessageViewModel>>($"{GetBaseResource()}/GetMessageGroupMessages", new {selectedMessageGroupID = selectedMessageGroupID, senderMessageGroupID = senderMessageGroupID });
        }
        public async Task<ExchangeResult<bool>> SendGroupMessage(SendMessageModel model)
        {
            return await _ExchangeService.Post<bool>($"{GetBaseResource()}/SendGroupMessage", model);
        }
        public async Task<ExchangeResult<bool>> ChangeStatus(int messageId, MessageStatus newStatus)
        {
            // newStatus is a MessageStatus enum value placed in the anonymous object as is; how it
            // is written into the request is left to the client.
            return await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/ChangeStatus", new { messageId = messageId, newStatus= newStatus });
        }
        public async Task<ExchangeResult<List<UserMessageRecipientModel>>> GetRecipientGroups()
        {
            return await _ExchangeService.Get< List<UserMessageRecipientModel>>($"{GetBaseResource()}/GetRecipientGroups", new {});
        }
        public async Task<ExchangeResult<MessageGroupListModel>> GetMessageGroupData(bool includeMessageGroupFilter)
        {
            // The flag is forwarded unchanged under the name includeMessageGroupFilter.
            return await _ExchangeService.Get<MessageGroupListModel>($"{GetBaseResource()}/GetMessageGroupData", new { includeMessageGroupFilter = includeMessageGroupFilter});
        }


    }
}

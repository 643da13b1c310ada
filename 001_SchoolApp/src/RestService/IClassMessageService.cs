/*
 * Class message calls: reads for a class deliver ClassMessageData through callbacks, and writes
 * return ExchangeResult tasks.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IClassMessageService
    {
        Task GetClassMessages(int classID, Action<ClassMessageData> resultMethod);
        /// <summary>
        /// Loads more messages by lastTicks, a long tick count, rather than by a message ID.
        /// </summary>
        Task GetAdditionalClassMessages(int classID, long lastTicks, Action<ClassMessageData> resultMethod);

        /// <summary>
        /// Status is changed by class and a long timestamp, not by a message ID.
        /// </summary>
        Task<ExchangeResult<bool>> ChangeStatus(int classId, long timestamp);
        Task<ExchangeResult<int>> CreateMessage(ClassMessageEditModel model);
        Task<ExchangeResult<bool>> EditMessage(ClassMessageEditModel model);
        Task<ExchangeResult<bool>> PublishMessage(ClassMessagePublishModel model);
        Task<ExchangeResult<bool>> DeleteMessage(ClassMessageDeleteModel model);
        Task<ExchangeResult<ClassMessageChangeReactionResultModel>> ChangeReaction(ClassMessageChangeReactionModel model);
    }
}

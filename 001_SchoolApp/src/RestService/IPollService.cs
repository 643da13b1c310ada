/*
 * Poll calls with a general, a teacher and a pupil variant for lists and saves; lists come through
 * callbacks, saves return bool ExchangeResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IPollService
    {
        Task GetPollList(int pupilID, Action<PollData> resultMethod);
        Task GetPollTeacherList(Action<PollData> resultMethod);
        Task GetPollPupilList(int pupilID, Action<PollData> resultMethod);
        Task<ExchangeResult<bool>> ChangeStatus(int pollId);

        /// <summary>
        /// All three saves take the same PollSaveModel.
        /// </summary>
        Task<ExchangeResult<bool>> SavePoll(PollSaveModel saveModel);
        Task<ExchangeResult<bool>> SavePollTeacher(PollSaveModel saveModel);
        Task<ExchangeResult<bool>> SavePollPupil(PollSaveModel saveModel);
    }
}

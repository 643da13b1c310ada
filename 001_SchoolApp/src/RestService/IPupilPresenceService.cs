/*
 * Declares the pupil presence operations: the two loads deliver their results through callbacks,
 * while saving for a class and date returns an ExchangeResult<bool>.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IPupilPresenceService
    {
        Task GetPupilPresence(int classID, DateTime date, Action<PupilPresenceData> resultMethod);

        Task GetPupilPresenceView(int pupilID, Action<PupilPresenceViewData> resultMethod);

        Task<ExchangeResult<bool>> SavePupilPresence(PupilPresenceSaveData model, int classID, DateTime date);
    }
}

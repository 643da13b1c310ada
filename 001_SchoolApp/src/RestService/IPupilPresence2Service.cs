/*
 * Presence calls: a class's presence for a date and a pupil's view come through callbacks, while
 * saving passes the class ID and date along with the data.
 */
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IPupilPresence2Service
    {
        Task GetPupilPresence(int classID, DateTime date, Action<PupilPresenceData> resultMethod);
        Task GetPupilPresenceView(int pupilID, Action<PupilPresenceViewData> resultMethod);
        Task<Base.RestService.ExchangeResult<bool>> SavePupilPresence(PupilPresenceSaveData model, int classID, DateTime date);
    }
}

/*
 * Delivers a pupil's points through a callback; saving a point returns an int ExchangeResult.
 */
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IPupilPointService
    {
        Task GetPupilPointList(int pupilID, Action<PupilPointData> resultMethod);
        Task<Base.RestService.ExchangeResult<int>> SavePupilPoint(PupilPointSaveModel model);
    }
}

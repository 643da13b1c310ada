/*
 * Reads a pupil's school services into a callback, and saves order options with an
 * ExchangeResult<bool> result.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface ISchoolServiceService
    {
        Task GetSchoolServiceList(int pupilID, Action<SchoolServiceData> resultMethod);

        Task<ExchangeResult<bool>> SaveOrderOptions(SchoolServiceSaveOrderOptionsModel saveModel);
    }
}

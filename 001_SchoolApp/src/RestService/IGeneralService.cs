/*
 * Fetches general user info, with a day-limits flag and a missing-connection action, and an auth
 * token, both wrapped in ExchangeResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IGeneralService
    {
        Task<ExchangeResult<UserGeneralInfoModel>> GetUserGeneralInfo(bool fetchDayLimits, ConnectionMissingAction action = ConnectionMissingAction.InternetConnectionPage);
        Task<ExchangeResult<AuthTokenModel>> GetAuthToken();
    }
}

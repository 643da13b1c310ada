/*
 * Wraps two calls to the api/General endpoints: user general info, sent as a parameter post, and
 * an auth token, fetched with a GET. Neither call goes through CacheManager, so each one hits the
 * client directly.
 */
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public class GeneralService : IGeneralService
    {
        readonly IRestServiceClient _ExchangeService;

        string GetBaseResource()
        {
            return "api/General";
        }

        public GeneralService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        /// <summary>
        /// fetchDayLimits is sent as a named parameter. The missing-connection action defaults to
        /// InternetConnectionPage, but callers can override it.
        /// </summary>
        public async Task<ExchangeResult<UserGeneralInfoModel>> GetUserGeneralInfo(bool fetchDayLimits, ConnectionMissingAction action = ConnectionMissingAction.InternetConnectionPage)
        {
            return await _ExchangeService.PostAsParams<UserGeneralInfoModel>($"{GetBaseResource()}/GetUserGeneralInfo", new { fetchDayLimits }, action);
        }

        /// <summary>
        /// Sends an empty parameter object and leaves the missing-connection action to the client's
        /// default.
        /// </summary>
        public async Task<ExchangeResult<AuthTokenModel>> GetAuthToken()
        {
            return await _ExchangeService.Get<AuthTokenModel>($"{GetBaseResource()}/GetAuthToken", new { });
        }
    }
}

/*
 * Wraps the server's General resource behind IGeneralService. Each method appends an action name
 * to the base path from GetBaseResource, passes the request to the injected IRestServiceClient and
 * returns its ExchangeResult as is. Initialize and GetGeneralInfo post parameters, while
 * GetMainListInfo issues a GET.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Models;
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public class GeneralService : IGeneralService
    {
        private readonly IRestServiceClient _ExchangeService = null;
        /// <summary>
        /// Every endpoint path starts here, so Initialize targets "api/General/Initialize".
        /// </summary>
        private string GetBaseResource()
        {
            return "api/General";
        }

        public GeneralService(IRestServiceClient exchangeService)
        {
            this._ExchangeService = exchangeService;
        }

        /// <summary>
        /// Platform Initialize
        /// </summary>
        /// <returns></returns>
        public async Task<ExchangeResult<bool>> Initialize()
        {
            // The language sent is a fixed value here, not taken from the device.
            return await _ExchangeService.PostAsParams<bool>(GetBaseResource() + "/Initialize",
                new
                {
                    lang = "uk"
                });
        }

        /// <summary>
        /// Get General Info
        /// </summary>
        public async Task<ExchangeResult<GeneralInfoModel>> GetGeneralInfo()
        {
            return await _ExchangeService.PostAsParams<GeneralInfoModel>(GetBaseResource() + "/GetGeneralInfo", new { });
        }

        /// <summary>
        /// Get General Info Overview
        /// </summary>
        public async Task<ExchangeResult<MainListInfoModel>> GetMainListInfo()
        {
            return await _ExchangeService.Get<MainListInfoModel>(GetBaseResource() + "/GetMainListInfo", new { });
        }
    }
}

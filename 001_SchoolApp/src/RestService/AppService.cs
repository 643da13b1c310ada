/*
 * Fetches the school list, per-school data and per-app data from the api/App endpoints through an
 * injected REST client, sending each public request through the CacheManager singleton under a
 * string key. Public methods wrap private ...Async fetchers in lambdas, so CacheManager decides
 * when the network call actually runs. The fromCache flag picks GetCacheOrServiceValue or
 * GetServiceOrCacheValue, and both branches use the same key, so they share one entry. GetSchools
 * delivers its list through a callback instead of a return value.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public class AppService : IAppService
    {
        /// <summary>
        /// Injected REST client that makes every HTTP call here; the class keeps no other state.
        /// </summary>
        private readonly IRestServiceClient _ExchangeService;

        /// <summary>
        /// Route prefix joined with each action name, e.g. "api/App" + "/GetSchools" gives
        /// "api/App/GetSchools".
        /// </summary>
        private string GetBaseResource()
        {
            return "api/App";
        }

        public AppService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        /// <summary>
        /// Hands resultMethod to GetCacheThenServiceValue instead of returning data, so callers
        /// receive the schools through the callback; the key has no parameter part because the
        /// request takes none.
        /// </summary>
        public async Task GetSchools(Action<List<SchoolModel>> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue("GeneralService|GetSchools", async () =>
            {
                return await GetSchoolsAsync();
            }, resultMethod, false);
        }

        public async Task<SchoolDataModel> GetSchoolData(int schoolID,bool fromCache=true)
        {
            if (fromCache)
            {
                // Key embeds the school ID, e.g. schoolID 5 gives
                // "GeneralService|GetSchoolData|5", so each school gets its own entry; the 12-hour
                // TimeSpan is passed only on this branch.
                return await CacheManager.Instance.GetCacheOrServiceValue("GeneralService|GetSchoolData|" + schoolID.ToString(), async () =>
                {
                    return await GetSchoolDataAsync(schoolID);
                }, TimeSpan.FromHours(12), false);
            }
            else
            {
                // Same key as the cached branch, so both read or write one entry; no TimeSpan or
                // flag is passed here.
                return await CacheManager.Instance.GetServiceOrCacheValue("GeneralService|GetSchoolData|" + schoolID.ToString(), async () =>
                {
                    return await GetSchoolDataAsync(schoolID);
                });
            }
        }

        public async Task<SchoolDataModel> GetAppData(int appID, int schoolID, bool fromCache = true)
        {
            if (fromCache)
            {
                // Key joins both IDs with '|', e.g. appID 3 and schoolID 5 give
                // "GeneralService|GetAppData|3|5"; the result type is SchoolDataModel, the same as
                // GetSchoolData.
                return await CacheManager.Instance.GetCacheOrServiceValue("GeneralService|GetAppData|" + appID.ToString() + "|" + schoolID.ToString(), async () =>
                {
                    return await GetAppDataAsync(appID, schoolID);
                }, TimeSpan.FromHours(12), false);
            }
            else
            {
                return await CacheManager.Instance.GetServiceOrCacheValue("GeneralService|GetAppData|" + appID.ToString() + "|" + schoolID.ToString(), async () =>
                {
                    return await GetAppDataAsync(appID, schoolID);
                });
            }
        }

        private async Task<ExchangeResult<List<SchoolModel>>> GetSchoolsAsync()
        {
            // The empty anonymous object sends no parameters; ConnectionMessage selects how a
            // missing connection is handled for this call.
            return await _ExchangeService.Get<List<SchoolModel>>(GetBaseResource() + "/GetSchools", new
            {
            }, ConnectionMissingAction.ConnectionMessage);
        }

        private async Task<ExchangeResult<SchoolDataModel>> GetSchoolDataAsync(int schoolID)
        {
            // Unlike GetSchoolsAsync, this passes no ConnectionMissingAction argument; the
            // anonymous object supplies schoolID as the request parameter.
            return await _ExchangeService.Get<SchoolDataModel>(GetBaseResource() + "/GetSchoolData", new
            {
                schoolID = schoolID
            });
        }

        private async Task<ExchangeResult<SchoolDataModel>> GetAppDataAsync(int appID, int schoolID)
        {
            return await _ExchangeService.Get<SchoolDataModel>(GetBaseResource() + "/GetAppData", new
            {
                appID = appID,
                schoolID = schoolID
            });
        }

    }
}

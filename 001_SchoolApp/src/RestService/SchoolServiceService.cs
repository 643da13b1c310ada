/*
 * Fetches a pupil's school-service list through CacheManager and posts the service options a pupil
 * has chosen. Once the server confirms a save, the cached lists for that pupil are patched so
 * later cache reads show the new selection without a refetch. Both paths use the injected REST
 * client and the "api/SchoolService" base. The key built in GetSchoolServiceList is the same one
 * the patch step searches for, so the two formats must stay identical.
 */
using Akavache;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Linq;
using System.Reactive.Linq;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService
{
    public class SchoolServiceService : ISchoolServiceService
    {
        private readonly IRestServiceClient _ExchangeService;
        private string GetBaseResource() => "api/SchoolService";

        public SchoolServiceService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        /// <summary>
        /// The key format here must match the suffix searched in SaveSchoolServiceCache, or saved
        /// selections will not reach the cached entry.
        /// </summary>
        public async Task GetSchoolServiceList(int pupilID, Action<SchoolServiceData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue(
                   $"SchoolService|GetSchoolServiceList|{pupilID}",
                   async () => await GetSchoolServiceListAsync(pupilID),
                   resultMethod);
        }
        /// <summary>
        /// The cache is patched only when the server returns true content; a null result, null
        /// Content or false leaves it untouched, and the server result is returned as is either
        /// way.
        /// </summary>
        public async Task<ExchangeResult<bool>> SaveOrderOptions(SchoolServiceSaveOrderOptionsModel saveModel)
        {
            var result = await _ExchangeService.Post<bool>($"{GetBaseResource()}/SaveOrderOptions", saveModel, ConnectionMissingAction.InternetConnectionPage, false, 1);
            if (result?.Content ?? false)
            {
                await SaveSchoolServiceCache(saveModel);
            }
            return result;
        }

        private async Task<ExchangeResult<SchoolServiceData>> GetSchoolServiceListAsync(int pupilID)
        {
            return await _ExchangeService.Get<SchoolServiceData>($"{GetBaseResource()}/GetSchoolServicesList", new { pupilID }, ConnectionMissingAction.ConnectionMessage, false, 1);
        }

        /// <summary>
        /// Any failure while reading or writing the cache is reported to Sentry and swallowed, so a
        /// cache problem does not fail a save the server has already accepted.
        /// </summary>
        private async Task SaveSchoolServiceCache(SchoolServiceSaveOrderOptionsModel saveModel)
        {
            try
            {
                var cache = CacheManager.Instance.Cache.Value;
                // The match is on the key's ending, so only this pupil's cached lists are patched,
                // not those of pupils whose ID starts with this one.
                var keys = (await cache.GetAllKeys()).Where(x => x.EndsWith($"SchoolService|GetSchoolServiceList|{saveModel.PupilID}")).ToList();
                foreach (var key in keys)
                {
                    var data = await cache.GetObject<SchoolServiceData>(key);
                    bool found = false;
                    if (data?.SchoolServices != null)
                    {
                        foreach (var service in data.SchoolServices)
                        {
                            if (service.ID == saveModel.SchoolServiceID)
                            {
                                foreach (var option in service.Options)
                                {
                                    // Every option of the matching service is reset: it is
                                    // selected only if its ID is in the saved list, and a null
                                    // list deselects all of them. For example, saved IDs {3,5}
                                    // over options 3, 4 and 5 give true, false, true.
                                    option.IsSelected = saveModel.SchoolServiceOptionIDs?.Contains(option.ID) ?? false;
                                }
                                found = true;
                            }
                        }
                    }
                        
                    // Written back only when the service was found, so entries without it stay as
                    // they were.
                    if (found) await cache.InsertObject(key, data);
                }
            }
            catch (Exception ex)
            {
                Sentry.SentrySdk.CaptureException(ex);
            }           
        }
    }
}

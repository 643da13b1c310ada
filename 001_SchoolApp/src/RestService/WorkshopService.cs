/*
 * Client for the workshop endpoints of the REST API, with results cached through CacheManager. The
 * workshop list is served from a cache entry kept for eight hours, while select lists and class
 * data go through GetCacheThenServiceValue and are passed to a callback the caller supplies. Cache
 * keys include every request parameter, so each pupil, class and date range is cached separately.
 * After a pupil's selections are saved successfully, the cached select lists for that pupil are
 * rewritten to match, so the next cached read shows the saved state.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

#endregion

namespace SchoolApp.RestService
{
    public class WorkshopService : IWorkshopService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Workshop";
        }

        public WorkshopService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<List<WorkshopListModel>> GetWorkshopList()
        {
            return await CacheManager.Instance.GetCacheOrServiceValue(
                "WorkshopService|GetWorkshopList",
                async () => { return await GetWorkshopListAsync(); },
                TimeSpan.FromHours(8));
        }

        public async Task GetWorkshopSelectList(int pupilID, Action<WorkshopSelectData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue(
                $"WorkshopService|GetWorkshopSelectList|{pupilID}",
                async () => { return await GetWorkshopSelectListAsync(pupilID); },
                resultMethod
            );
        }

        public async Task GetWorkshopClasses(int classID, DateTime startDate, DateTime endDate, Action<WorkshopClassData> resultMethod)
        {
            // Dates are formatted with the invariant culture as MM/dd/yyyy, so the cache key and
            // the query values stay the same whatever the device's culture.
            var startDateString = startDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            var endDateString = endDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);

            await CacheManager.Instance.GetCacheThenServiceValue(
                $"WorkshopService|GetWorkshopClasses|{classID}|{startDateString}|{endDateString}",
                async () => { return await GetWorkshopClassesAsync(classID, startDateString, endDateString); },
                resultMethod
            );
        }

        private async Task<ExchangeResult<List<WorkshopListModel>>> GetWorkshopListAsync()
        {
            return await _ExchangeService.PostAsParams<List<WorkshopListModel>>(GetBaseResource() + "/GetWorkshopList", new { });
        }

        private async Task<ExchangeResult<WorkshopSelectData>> GetWorkshopSelectListAsync(int pupilID)
        {
            return await _ExchangeService.PostAsParams<WorkshopSelectData>(GetBaseResource() + "/GetWorkshopSelectList", new { pupilID = pupilID });
        }

        private async Task<ExchangeResult<WorkshopClassData>> GetWorkshopClassesAsync(int classID, string startDateString, string endDateString)
        {
            return await _ExchangeService.Get<WorkshopClassData>(GetBaseResource() + "/GetWorkshopClasses", new { classID = classID, startDate = startDateString, endDate = endDateString });
        }

        public async Task<ExchangeResult<bool>> SaveWorkshopSelectList(WorkshopSelectSaveData saveData)
        {
            var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/SaveWorkshopSelectList", saveData, ConnectionMissingAction.InternetConnectionPage);
            // The cache is updated only when the server returns true; a null or false result
            // leaves it untouched, and the server result is returned either way.
            if (result?.Content ?? false)
            {
                await SaveWorkshopSelectListCache(saveData);
            }
            return result;
        }

        private async Task SaveWorkshopSelectListCache(WorkshopSelectSaveData saveData)
        {
            try
            {
                var blobCache = CacheManager.Instance.Cache.Value;
                // Every stored key that ends with this pupil's select-list key is matched, so any
                // cached copy for the pupil is updated.
                var keys = (await blobCache.GetAllKeys()).Where(x => x.EndsWith($"WorkshopService|GetWorkshopSelectList|{saveData.PupilID}", StringComparison.Ordinal)).ToList();

                foreach (var key in keys)
                {
                    var data = await blobCache.GetObject<WorkshopSelectData>(key);

                    bool changed = false;
                    foreach (var select in data?.WorkshopSelects ?? new List<WorkshopSelectModel>())
                    {
                        foreach (var workshop in select.Workshops ?? new List<WorkshopSelectWorkshopModel>())
                        {
                            var model = saveData?.Models?.FirstOrDefault(x => x.WorkshopTimeTableID == workshop.WorkshopTimeTableID);

                            // Each cached workshop takes IsSelected from the saved model with the
                            // same WorkshopTimeTableID and becomes unselected if none matches, so
                            // saving only ID 5 as selected leaves 5 true and 7 false.
                            workshop.IsSelected = model?.IsSelected ?? false;
                            changed = true;
                        }
                    }

                    // changed is set as soon as any workshop is visited, so an entry is rewritten
                    // whenever it holds at least one workshop.
                    if (changed)
                    {
                        await blobCache.InsertObject(key, data);
                    }
                }
            }
            catch (Exception ex)
            {
                // Cache errors are reported and swallowed, so a failed cache update never changes
                // the save result returned to the caller.
                Sentry.SentrySdk.CaptureException(ex);
            }
        }
    }
}

/*
 * Fetches the workshop timetable for a date through the REST client and caches it for four hours.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

#endregion

namespace SchoolApp.RestService
{
    public class WorkshopTimetableService : IWorkshopTimetableService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/WorkshopTimetable";
        }

        public WorkshopTimetableService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<List<TimetableModel>> GetWorkshopTimetable(DateTime date)
        {
            // The cache key uses the Monday that StartOfWeek returns, so dates mapped to the same
            // Monday share one entry, and the first request of that week fills it with the result
            // for its own date.
            var monday = date.StartOfWeek(DayOfWeek.Monday).ToFormattedString();

            return await CacheManager.Instance.GetCacheOrServiceValue($"WorkshopTimetableService|GetWorkshopTimetable|{monday}",
                async () => { return await GetWorkshopTimetableAsync(date); },
                TimeSpan.FromHours(4)
            );
        }

        private async Task<ExchangeResult<List<TimetableModel>>> GetWorkshopTimetableAsync(DateTime date)
        {
            // The date is sent as invariant MM/dd/yyyy, so the request does not depend on the
            // device's culture.
            var dateString = date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);

            return await _ExchangeService.PostAsParams<List<TimetableModel>>(GetBaseResource() + "/GetWorkshopTimetable", new { date = dateString });
        }
    }
}

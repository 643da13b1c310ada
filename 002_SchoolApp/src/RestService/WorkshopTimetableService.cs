/*
 * Client-side proxy with one call, GetWorkshopTimetable, which sends only a date to
 * api/WorkshopTimetable through PostAsParams; no class, pupil or teacher ID is involved.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Globalization;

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
        
        public async Task<ExchangeResult<List<TimetableModel>>> GetWorkshopTimetable(DateTime date)
        {
            // The date uses the same invariant MM/dd/yyyy format as TimetableService, so both
            // services send dates in one pattern.
            return await _ExchangeService.PostAsParams<List<TimetableModel>>($"{GetBaseResource()}/GetWorkshopTimetable", new { date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) });
        }

      
    }
}

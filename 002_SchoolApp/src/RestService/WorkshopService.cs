/*
 * Wraps an injected REST client to fetch the workshop list, one workshop's timetable and one
 * pupil's timetable entries. Each call joins a fixed base resource with an action name and passes
 * its arguments as an anonymous object. It returns the client's ExchangeResult unchanged.
 */
namespace SchoolApp.RestService
{
    using SchoolApp.Base.RestService;
    using SchoolApp.Shared.Models;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class WorkshopService : IWorkshopService
    {
        private readonly IRestServiceClient _ExchangeService;

        /// <summary>
        /// This is the shared prefix for every action path, so "/GetWorkshopList" becomes
        /// "api/Workshop/GetWorkshopList".
        /// </summary>
        private string GetBaseResource()
        {
            return "api/Workshop";
        }

        public WorkshopService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<ExchangeResult<List<WorkshopListModel>>> GetWorkshopList()
        {
            // The list takes no filter arguments, so an empty anonymous object is passed.
            return await _ExchangeService.PostAsParams<List<WorkshopListModel>>(GetBaseResource() + "/GetWorkshopList", new { });
        }

        public async Task<ExchangeResult<List<WorkshopTimetableModel>>> GetWorkshopTimetableList(int workshopID)
        {
            // The ID is passed as a property of an anonymous object, so that property's name is
            // part of what the client receives.
            return await _ExchangeService.PostAsParams<List<WorkshopTimetableModel>>(GetBaseResource() + "/GetWorkshopTimetableList", new { workshopID = workshopID });
        }

        public async Task<ExchangeResult<List<WorkshopTimetablePupilModel>>> GetWorkshopTimetableListByPupil(int pupilID)
        {
            return await _ExchangeService.PostAsParams<List<WorkshopTimetablePupilModel>>(GetBaseResource() + "/GetWorkshopTimetableListByPupil", new { pupilID = pupilID });
        }
    }
}

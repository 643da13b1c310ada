/*
 * Client-side proxy for single timetable entries under api/TimetableItem. Loading for edit uses
 * PostAsParams, viewing uses Get, and saving posts a whole TimetableItemModel as the body with
 * Post; the first two send a TimetableType next to the timetable ID.
 */
using System;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public class TimetableItemService : ITimetableItemService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/TimetableItem";
        }

        public TimetableItemService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<ExchangeResult<TimetableItemEditModel>> EditTimetableItem(int timetableID, TimetableType type)
        {
            return await _ExchangeService.PostAsParams<TimetableItemEditModel>($"{GetBaseResource()}/EditTimetableItem", new { timetableID = timetableID, type = type });
        }

        public async Task<ExchangeResult<TimetableItemViewModel>> GetTimetableItem(int timetableID, int pupilID, TimetableType type)
        {
            // Unlike EditTimetableItem, this call also sends pupilID and goes through Get rather
            // than PostAsParams, so the two reads can differ in how their parameters reach the
            // server.
            return await _ExchangeService.Get<TimetableItemViewModel>($"{GetBaseResource()}/GetTimetableItem", new { timetableID = timetableID, pupilID = pupilID, type = type });
        }

        public async Task<ExchangeResult<bool>> SaveTimetableItem(TimetableItemModel model)
        {
            return await _ExchangeService.Post<bool>($"{GetBaseResource()}/SaveTimetableItem", model);
        }


    }
}

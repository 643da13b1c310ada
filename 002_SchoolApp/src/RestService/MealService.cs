/*
 * Client-side proxy for meal groups and daily menus under api/Meal. Reads go through PostAsParams
 * with small anonymous objects, while the two saves wrap their data in a save model and go through
 * Post. Every date is sent as a MM/dd/yyyy string formatted with the invariant culture, so the
 * pattern stays the same whatever the device culture. GetMenuForEdit returns the same
 * List<MenuEditModel> type that SaveMenuEdit and SaveMenuPupilEdit take together with a date, so
 * loaded items can be sent back after editing.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using SchoolApp.Base.RestService;
using System.Threading.Tasks;
using SchoolApp.Shared.Models;
using System.Globalization;

namespace SchoolApp.RestService
{
    public class MealService : IMealService
    {

        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Meal";
        }

        public MealService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<ExchangeResult<MealGroupModel>> Get(int id)
        {
            return await _ExchangeService.PostAsParams<MealGroupModel>($"{GetBaseResource()}/Get", new { id});
        }

        public async Task<ExchangeResult<List<MealGroupModel>>> GetAll()
        {
            return await _ExchangeService.PostAsParams<List<MealGroupModel>>($"{GetBaseResource()}/GetAll", new { });
        }

        public async Task<ExchangeResult<MealGroupEditModel>> EditMealGroup(int mealGroupID)
        {
            return await _ExchangeService.PostAsParams<MealGroupEditModel>($"{GetBaseResource()}/EditMealGroup", new {mealGroupID = mealGroupID});
        }

        public async Task<ExchangeResult<List<MenuEditModel>>> GetMenuForEdit(DateTime date)
        {
            // The invariant culture fixes the slash separator, so month, day and four-digit year
            // always come out in that order, with month and day padded to two digits.
            return await _ExchangeService.PostAsParams<List<MenuEditModel>>($"{GetBaseResource()}/GetMenuForEdit",new { date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)});
        }

        public async Task<ExchangeResult<List<MealGroupTypeSimpleModel>>> GetMealGroupWithTypes()
        {
            return await _ExchangeService.PostAsParams<List<MealGroupTypeSimpleModel>>($"{GetBaseResource()}/GetMealGroupWithTypes", new { });
        }

        public async Task<ExchangeResult<bool>> SaveMenuEdit(List<MenuEditModel> models, DateTime date)
        {
            // The list and the formatted date travel together as one body object rather than as
            // separate parameters; models is put in as given, even when null or empty.
            MenuEditSaveModel model = new MenuEditSaveModel()
            {
                DateString = date.ToString("MM/dd/yyyy",CultureInfo.InvariantCulture),
                Models = models,
            };

            return await _ExchangeService.Post<bool>($"{GetBaseResource()}/SaveMenuEdit", model);
        }

        public async Task<ExchangeResult<MenuPupilSelectedModel>> GetMenuPupilForEdit(int pupilId, DateTime date)
        {
            return await _ExchangeService.PostAsParams<MenuPupilSelectedModel>($"{GetBaseResource()}/GetMenuPupilForEdit", new { pupilId = pupilId, date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) });
        }

        public async Task<ExchangeResult<bool>> SaveMenuPupilEdit(List<MenuEditModel> models, int pupilId, DateTime date)
        {
            // Adds PupilId to the menu save shape, so the body names the pupil alongside the date
            // string and the edited list.
            MenuPupilEditSaveModel model = new MenuPupilEditSaveModel()
            {
                PupilId = pupilId,
                DateString = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
                Models = models,
            };

            return await _ExchangeService.Post<bool>($"{GetBaseResource()}/SaveMenuPupilEdit", model);
        }

        public async Task<ExchangeResult<List<MenuPupilOverviewModel>>> GetMenuPupilOverview(int classId, DateTime date)
        {
            return await _ExchangeService.PostAsParams<List<MenuPupilOverviewModel>>($"{GetBaseResource()}/GetMenuPupilOverview", new { classId = classId, date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) });
        }
    }
}

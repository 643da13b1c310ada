/*
 * Meal and menu calls for pupils: overviews, edit data and posters for a date arrive through
 * callbacks, statistics and the catalog are awaited directly, and saving edits returns a bool
 * ExchangeResult.
 */
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IMealService
    {
        Task<List<MealGroupTypeSimpleModel>> GetPupilMealGroupWithTypes(int pupilId);
        /// <summary>
        /// Both the overview and the edit read take a getLimit flag beside the date.
        /// </summary>
        Task GetMenuPupilOverview(int classId, DateTime date, bool getLimit, Action<List<MenuPupilOverviewModel>> resultMethod);
        Task GetMenuPupilForEdit(int pupilId, DateTime date, bool getLimit, Action<MenuPupilSelectedModel> resultMethod);
        Task<MenuPupilStatisticsModel> GetMenuStatistics(int pupilId);
        Task<MenuPupilMonthStatisticsModel> GetMenuMonthStatistics(int pupilID, int? selectedMonthID);
        Task<MealCatalogData> GetMealCatalog();
        Task GetMenuPosterPupil(int pupilId, DateTime date, Action<MenuPosterPupilModel> resultMethod);
        Task<Base.RestService.ExchangeResult<bool>> SaveMenuPupilEdit(List<MenuEditModel> models, int pupilId, DateTime date, bool copyOrdersToEndMonth);
    }
}

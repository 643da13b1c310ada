/*
 * Meal and menu contract built around pairs of load and save calls. GetMenuForEdit and
 * SaveMenuEdit work on one date's menu list, and GetMenuPupilForEdit and SaveMenuPupilEdit do the
 * same for one pupil. Both save methods return an ExchangeResult of bool. The other methods read
 * meal groups, group types and a class's pupil menu overview for a date.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IMealService
    {
        Task<ExchangeResult<MealGroupModel>> Get(int id);

        Task<ExchangeResult<List<MealGroupModel>>> GetAll();

        Task<ExchangeResult<MealGroupEditModel>> EditMealGroup(int mealGroupID);

        Task<ExchangeResult<List<MenuEditModel>>> GetMenuForEdit(System.DateTime date);

        Task<ExchangeResult<List<MealGroupTypeSimpleModel>>> GetMealGroupWithTypes();

        Task<ExchangeResult<bool>> SaveMenuEdit(List<MenuEditModel> models, System.DateTime date);

        Task<ExchangeResult<MenuPupilSelectedModel>> GetMenuPupilForEdit(int pupilId, System.DateTime date);

        Task<ExchangeResult<bool>> SaveMenuPupilEdit(List<MenuEditModel> models, int pupilId, System.DateTime date);

        Task<ExchangeResult<List<MenuPupilOverviewModel>>> GetMenuPupilOverview(int classId, System.DateTime date);
    }
}

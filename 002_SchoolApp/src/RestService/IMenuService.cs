/*
 * Single call that returns a class's menu overview for a given day, wrapped in ExchangeResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IMenuService
    {
        Task<ExchangeResult<MenuClassOverviewModel>> GetMenuClassOverviewByDay(int classId, System.DateTime date);
    }
}

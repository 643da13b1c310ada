using SchoolApp.Shared.Models;
using SchoolApp.Shared.Extensions;
using SchoolApp.Base.RestService;

namespace SchoolApp.RestService
{
    public class MenuService : IMenuService
    {
        private readonly IRestServiceClient _ExchangeService;
        private string GetBaseResource() => "api/Menu";

        public MenuService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task GetMenuClassOverviewByDay(int classId, DateTime date, Action<MenuClassOverviewModel> resultMethod)
        {
            // The cache key uses the day itself, so every day has its own cached entry and key per
            // class, like the date the service is asked for.
            await Synchronization.CacheManager.Instance.GetCacheThenServiceValue("MealService|GetMenuClassOverviewByDay|" + classId + "|" + date.Date.ToFormattedString(), () => GetMenuClassOverviewByDayAsync(classId, date), resultMethod, true);
        }
        private async Task<ExchangeResult<MenuClassOverviewModel>> GetMenuClassOverviewByDayAsync(int classId, DateTime date)
        {
            // The date is sent as month/day/year with the invariant culture, so the query string
            // does not depend on the device's locale.
            return await _ExchangeService.Get<MenuClassOverviewModel>(GetBaseResource() + "/GetMenuClassOverviewByDay", new { classId, date = date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) }, ConnectionMissingAction.ConnectionMessage, false, 1);
        }
    }
}

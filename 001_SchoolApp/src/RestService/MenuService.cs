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
            var weekStart = DatetimeHelper.StartOfWeek(date, DayOfWeek.Monday);
            // The cache key uses the Monday of the week rather than the day, so every day in one
            // week shares one cached entry and one key per class. The service is still asked for
            // the exact date.
            await Synchronization.CacheManager.Instance.GetCacheThenServiceValue("MealService|GetMenuClassOverviewByDay|" + classId + "|" + weekStart.ToFormattedString(), () => GetMenuClassOverviewByDayAsync(classId, date), resultMethod, true);
        }
        private async Task<ExchangeResult<MenuClassOverviewModel>> GetMenuClassOverviewByDayAsync(int classId, DateTime date)
        {
            // The date is sent as month/day/year with the invariant culture, so the query string
            // does not depend on the device's locale.
            return await _ExchangeService.Get<MenuClassOverviewModel>(GetBaseResource() + "/GetMenuClassOverviewByDay", new { classId, date = date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) }, ConnectionMissingAction.ConnectionMessage, false, 1);
        }
    }
}

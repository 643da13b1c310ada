/*
 * Calls the Menu resource through the injected IRestServiceClient. Its single method fetches one
 * class's menu overview for one day with a GET and returns the client's result unchanged.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Models;
using SchoolApp.Shared.Models;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public class MenuService : IMenuService
    {
        private readonly IRestServiceClient _ExchangeService = null;

        private string GetBaseResource()
        {
            return "api/Menu";
        }

        public MenuService(IRestServiceClient exchangeService)
        {
            this._ExchangeService = exchangeService;
        }

        /// <summary>
        /// GetMenuOverviewByDay
        /// </summary>
        public async Task<ExchangeResult<MenuClassOverviewModel>> GetMenuClassOverviewByDay(int classId, DateTime date)
        {
            // The date is sent as month/day/four-digit year with invariant culture, so the text is
            // the same under every device culture, and the time of day is dropped.
            return await _ExchangeService.Get<MenuClassOverviewModel>(GetBaseResource() + "/GetMenuClassOverviewByDay", new
            {
                classId = classId,
                date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
            });
        }
    }
}

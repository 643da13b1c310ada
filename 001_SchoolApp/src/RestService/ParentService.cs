/*
 * Fetches parent data from the "api/Parent" endpoints through the injected REST client and routes
 * each read through CacheManager under a fixed key. GetAll returns a list awaited through
 * GetCacheOrServiceValue. GetParentNotifications instead hands its result to a caller-supplied
 * callback via GetCacheThenServiceValue.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService
{
    public class ParentService : IParentService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Parent";
        }

        public ParentService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<List<ParentModel>> GetAll()
        {
            // The key has no parameters, so every caller shares one cached list; the 8-hour span
            // and the true flag are passed to CacheManager as given.
            return await CacheManager.Instance.GetCacheOrServiceValue("ParentService|GetAll", async () => await GetAllAsync(), TimeSpan.FromHours(8), true);
        }

        public async Task GetParentNotifications(Action<ParentNotificationModel> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue("ParentService|GetParentNotifications", async () => await GetParentNotificationsAsync(), resultMethod, false);
        }

        private async Task<ExchangeResult<List<ParentModel>>> GetAllAsync()
        {
            return await _ExchangeService.PostAsParams<List<ParentModel>>($"{GetBaseResource()}/GetAll", new { });
        }

        private async Task<ExchangeResult<ParentNotificationModel>> GetParentNotificationsAsync()
        {
            return await _ExchangeService.Get<ParentNotificationModel>($"{GetBaseResource()}/GetParentNotifications", new { });
        }
    }
}

/*
 * Posts the app initialization request to api/Init/Initialize and returns its boolean result. The
 * call is routed through CacheManager.GetServiceOrCacheValue under a single fixed key, so every
 * caller shares one entry.
 */
using System;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService
{
    public class InitService : IInitService
    {
        readonly IRestServiceClient _ExchangeService;

        string GetBaseResource()
        {
            return "api/Init";
        }

        public InitService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<bool> InitializeApp()
        {
            return await CacheManager.Instance.GetServiceOrCacheValue("InitService|Initialize", async () =>
            {
                return await InitializeAsync();
            });
        }
        private async Task<ExchangeResult<bool>> InitializeAsync()
        {
            // The culture is fixed here rather than taken from the device, so every initialization
            // request sends the same value.
            string culture = "uk";
            // Uses ConnectionMessage as the missing-connection action and passes an extra true
            // flag to the client.
            return await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/Initialize", new { culture }, ConnectionMissingAction.ConnectionMessage, true);
        }
    }
}

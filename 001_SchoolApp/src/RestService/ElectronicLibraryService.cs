/*
 * Fetches the school book list and hands it to a caller-supplied callback instead of returning it.
 * The request goes to api/Library/GetSchoolBookList through CacheManager under one fixed key, with
 * ConnectionMessage passed as the missing-connection action.
 */
using System;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService
{
    public class ElectronicLibraryService : IElectronicLibraryService
    {
        readonly IRestServiceClient _ExchangeService;

        string GetBaseResource()
        {
            return "api/Library";
        }

        public ElectronicLibraryService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        /// <summary>
        /// The returned Task carries no data: results reach the caller only through resultMethod.
        /// </summary>
        public async Task GetSchoolBookList(Action<SchoolBookData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue("ElectronicLibraryService|GetAll", async () =>
            {
                return await GetSchoolBookListAsync();
            }, resultMethod);
        }
        private async Task<ExchangeResult<SchoolBookData>> GetSchoolBookListAsync()
        {
            return await _ExchangeService.Get<SchoolBookData>($"{GetBaseResource()}/GetSchoolBookList", new { }, ConnectionMissingAction.ConnectionMessage);
        }
    }
}

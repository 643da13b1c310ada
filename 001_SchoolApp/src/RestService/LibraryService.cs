/*
 * Client for the api/LibraryResourceInfo endpoints. The three list reads (all resources, my
 * resources, borrowed resources) go through CacheManager.GetCacheThenServiceValue, each under its
 * own fixed key, and deliver their data through a callback. Single-resource details and the take,
 * return and confirm actions call the REST client directly and return its ExchangeResult. None of
 * these calls reads or writes the cache keys the list reads use.
 */
using System;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService
{
    public class LibraryService : ILibraryService
    {
        readonly IRestServiceClient _ExchangeService;

        /// <summary>
        /// Every endpoint URL is this prefix plus "/" and the action name, for example
        /// "api/LibraryResourceInfo/GetLibrary".
        /// </summary>
        string GetBaseResource()
        {
            return "api/LibraryResourceInfo";
        }

        public LibraryService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        /// <summary>
        /// Each list method pairs a distinct key with its private fetch method. Reusing a key for
        /// another list would mix the two data types under one entry.
        /// </summary>
        public async Task GetLibrary(Action<LibraryResourceInfoData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue("LibraryService|GetLibrary", async () =>
            {
                return await GetLibraryAsync();
            }, resultMethod);
        }

        public async Task GetMyLibrary(Action<MyLibraryResourceInfoData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue("LibraryService|GetMyLibrary", async () =>
            {
                return await GetMyLibraryAsync();
            }, resultMethod);
        }

        public async Task GetBorrowedLibrary(Action<BorrowedLibraryResourceInfoData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue("LibraryService|GetBorrowedLibrary", async () =>
            {
                return await GetBorrowedLibraryAsync();
            }, resultMethod);
        }

        /// <summary>
        /// Sent as a GET with libraryResourceID as its only parameter, and not cached.
        /// </summary>
        public async Task<ExchangeResult<LibraryResourceInfoExtendModel>> GetLibraryResourceInfo(int libraryResourceID)
        {
            return await _ExchangeService.Get<LibraryResourceInfoExtendModel>($"{GetBaseResource()}/GetLibraryResourceInfo", new { libraryResourceID });
        }
        /// <summary>
        /// Take and return both send the resource id and the user id. Confirm sends only the id.
        /// </summary>
        public async Task<ExchangeResult<ResultModel>> TakeLibraryResource(int id, string userID)
        {
            return await _ExchangeService.PostAsParams<ResultModel>($"{GetBaseResource()}/TakeLibraryResource", new { id, userID });
        }
        public async Task<ExchangeResult<ResultModel>> ReturnLibraryResource(int id, string userID)
        {
            return await _ExchangeService.PostAsParams<ResultModel>($"{GetBaseResource()}/ReturnLibraryResource", new { id, userID });
        }
        public async Task<ExchangeResult<ResultModel>> ConfirmLibraryResource(int id)
        {
            return await _ExchangeService.PostAsParams<ResultModel>($"{GetBaseResource()}/ConfirmLibraryResource", new { id });
        }


        private async Task<ExchangeResult<LibraryResourceInfoData>> GetLibraryAsync()
        {
            return await _ExchangeService.Get<LibraryResourceInfoData>($"{GetBaseResource()}/GetLibrary", new { });
        }

        private async Task<ExchangeResult<MyLibraryResourceInfoData>> GetMyLibraryAsync()
        {
            return await _ExchangeService.Get<MyLibraryResourceInfoData>($"{GetBaseResource()}/GetMyLibrary", new { });
        }

        private async Task<ExchangeResult<BorrowedLibraryResourceInfoData>> GetBorrowedLibraryAsync()
        {
            return await _ExchangeService.Get<BorrowedLibraryResourceInfoData>($"{GetBaseResource()}/GetBorrowedLibrary", new { });
        }
    }
}

/*
 * Loads parent course lists and per-course chapter lists from api/Course with GET requests through
 * the injected REST client. Results reach callers through the resultMethod callback, not a return
 * value. Each public method gives CacheManager a key, a lambda that makes the request, and that
 * callback.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    #region Service
    //Servis örneği :)
    public class CourceServise : ICourceServise
    {

        private readonly IRestServiceClient _ExchangeService;
        

        private string GetBaseResource()
        {
            return "api/Course";
        }

        public CourceServise(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
            
        }

        public async Task GetParentCourseList(Action<ParentCourseData> resultMethod)
        {
            // The key is fixed, so every caller of the parent course list shares one cached entry.
            await CacheManager.Instance.GetCacheThenServiceValue("Cource|GetParentCourseList", async () =>
             {
                 return await GetParentCourseListAsync();
             }, resultMethod);
        }

        public async Task GetParentCourseChapterList(int courceID, Action<ParentCourseChapterData> resultMethod)
        {
            // The course ID is appended to the key, so the chapters of course 3 and course 4 are
            // stored apart, under keys ending in |3 and |4.
            await CacheManager.Instance.GetCacheThenServiceValue("Cource|GetParentCourseChapterList|" + courceID, async () =>
             {
                 return await GetParentCourseChapterListAsync(courceID);
             }, resultMethod);
        }

        private async Task<ExchangeResult<ParentCourseData>> GetParentCourseListAsync()
        {
            return await _ExchangeService.Get<ParentCourseData>(GetBaseResource() + "/GetParentCourseList", new { });
        }

        private async Task<ExchangeResult<ParentCourseChapterData>> GetParentCourseChapterListAsync(int courceID)
        {
            // The ID is sent in an anonymous object whose single property is named courceID.
            return await _ExchangeService.Get<ParentCourseChapterData>(GetBaseResource() + "/GetParentCourseChapterList", new { courceID });
        }
    }
    #endregion
}

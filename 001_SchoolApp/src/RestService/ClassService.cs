/*
 * Reads classes from the api/Class endpoints through the injected REST client: both the full list
 * and the teacher's list. Each public getter hands CacheManager its own fixed key, a lambda that
 * makes the POST, and a four-hour TimeSpan. The private helpers build each path by appending an
 * action name to the base resource.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    #region Service
    public class ClassService : IClassService
    {
        private readonly IRestServiceClient _ExchangeService;
        
        private string GetBaseResource()
        {
            return "api/Class";
        }

        public ClassService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;            
        }

        public async Task<List<ClassModel>> GetAll()
        {
            return await CacheManager.Instance.GetCacheOrServiceValue("ClassService|GetAll", async () =>
            {
                return await GetAllAsync();
            }, new TimeSpan(4, 0, 0));
        }

        public async Task<List<ClassModel>> GetTeacherClasses()
        {
            // This key is separate from the GetAll key, so the two ClassModel lists are kept in
            // different entries even though they have the same type.
            return await CacheManager.Instance.GetCacheOrServiceValue("ClassService|GetTeacherClasses", async () =>
            {
                return await GetTeacherClassesAsync();
            }, new TimeSpan(4, 0, 0));
        }

        private async Task<ExchangeResult<List<ClassModel>>> GetAllAsync()
        {
            return await _ExchangeService.PostAsParams<List<ClassModel>>(GetBaseResource() + "/GetAll", new { });
        }

        private async Task<ExchangeResult<List<ClassModel>>> GetTeacherClassesAsync()
        {
            // The empty anonymous object carries no values, so the request names only the action.
            return await _ExchangeService.PostAsParams<List<ClassModel>>(GetBaseResource() + "/GetTeacherClasses", new { });
        }
    }
    #endregion
}

/*
 * Fetches the discipline list from api/Discipline/GetAll through the injected REST client. The
 * call goes through CacheManager with a fixed key, a lambda that makes the POST, and a four-hour
 * TimeSpan.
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
    public class DisciplineService : IDisciplineService
    {
        private readonly IRestServiceClient _ExchangeService;
        
        private string GetBaseResource()
        {
            return "api/Discipline";
        }

        public DisciplineService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
            
        }

        public async Task<List<DisciplineModel>> GetAll()
        {
            // The single fixed key means every caller shares one cached list. The TimeSpan here is
            // four hours, against the 24 hours given for classrooms.
            return await CacheManager.Instance.GetCacheOrServiceValue("DisciplineService|GetAll", async () =>
            {
                return await GetAllAsync();
            }, new TimeSpan(4, 0, 0));
        }

        private async Task<ExchangeResult<List<DisciplineModel>>> GetAllAsync()
        {
            // The empty anonymous object sends no parameters with the POST.
            return await _ExchangeService.PostAsParams<List<DisciplineModel>>(GetBaseResource() + "/GetAll", new { });
        }
    }
    #endregion
}

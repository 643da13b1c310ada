/*
 * Fetches the classroom list from api/ClassRoom/GetAll through the injected REST client. The call
 * is routed through CacheManager, which is given a fixed key, a lambda that makes the POST, and a
 * 24-hour TimeSpan.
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

    //Servis örneği :)
    public class ClassRoomService : IClassRoomService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/ClassRoom";
        }

        public ClassRoomService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<List<ClassRoomModel>> GetAll()
        {
            // The key is a fixed string, so every caller shares one entry. The lambda is passed
            // unrun and only makes the request when CacheManager invokes it.
            return await CacheManager.Instance.GetCacheOrServiceValue("ClassRoomService|GetAll", async () =>
            {
                return await GetAllAsync();
            }, new TimeSpan(24, 0, 0));
        }
        
        private async Task<ExchangeResult<List<ClassRoomModel>>> GetAllAsync()
        {
            return await _ExchangeService.PostAsParams<List<ClassRoomModel>>(GetBaseResource() + "/GetAll", new { });
        }       
    }
    #endregion
}

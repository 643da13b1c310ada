/*
 * Client-side proxy for class room data: each method builds a route under api/ClassRoom, awaits
 * one PostAsParams call on the injected IRestServiceClient and returns its ExchangeResult
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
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

        public async Task<ExchangeResult<ClassRoomModel>> Get(int id)
        {
            // The projection initializer names the member id, so Get(7) sends a single value id =
            // 7 to api/ClassRoom/Get.
            return await _ExchangeService.PostAsParams<ClassRoomModel>($"{GetBaseResource()}/Get", new { id });
        }

        public async Task<ExchangeResult<List<ClassRoomModel>>> GetAll()
        {
            return await _ExchangeService.PostAsParams<List<ClassRoomModel>>($"{GetBaseResource()}/GetAll", new { });
        }
    }
}

/*
 * Client-side proxy for discipline data, reaching api/Discipline/Get and api/Discipline/GetAll
 * through PostAsParams on the injected IRestServiceClient.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public class DisciplineService : IDisciplineService
    {

        /// <summary>
        /// Set once by the constructor from its argument and never reassigned; a null passed in
        /// surfaces only when Get or GetAll calls through it.
        /// </summary>
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Discipline";
        }

        public DisciplineService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<ExchangeResult<DisciplineModel>> Get(int id)
        {
            return await _ExchangeService.PostAsParams<DisciplineModel>($"{GetBaseResource()}/Get", new { id });
        }

        public async Task<ExchangeResult<List<DisciplineModel>>> GetAll()
        {
            return await _ExchangeService.PostAsParams<List<DisciplineModel>>($"{GetBaseResource()}/GetAll", new { });
        }

    }
}

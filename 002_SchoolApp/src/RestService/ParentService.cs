/*
 * Client-side proxy for parent records under api/Parent, built like the other services here: the
 * route is the base resource plus an action name, and PostAsParams carries the parameters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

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

        public async Task<ExchangeResult<ParentModel>> Get(int id)
        {
            return await _ExchangeService.PostAsParams<ParentModel>($"{GetBaseResource()}/Get", new { id });
        }

        public async Task<ExchangeResult<List<ParentModel>>> GetAll()
        {
            // The empty anonymous object means GetAll sends no filter.
            return await _ExchangeService.PostAsParams<List<ParentModel>>($"{GetBaseResource()}/GetAll", new { });
        }
    }
}

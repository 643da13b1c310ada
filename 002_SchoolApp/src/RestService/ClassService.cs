/*
 * Client-side proxy for class data: every call goes to a route under api/Class through
 * PostAsParams on the injected IRestServiceClient, and the ExchangeResult is returned as received,
 * with no checking here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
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

        public async Task<ExchangeResult<ClassModel>> Get(int id)
        {
            return await _ExchangeService.PostAsParams<ClassModel>($"{GetBaseResource()}/Get", new { id });
        }

        public async Task<ExchangeResult<List<ClassModel>>> GetAll()
        {
            return await _ExchangeService.PostAsParams<List<ClassModel>>($"{GetBaseResource()}/GetAll", new { });
        }

        public async Task<ExchangeResult<List<ClassModel>>> GetTeacherClasses()
        {
            // No argument identifies a teacher; the request carries an empty anonymous object, so
            // nothing in this method chooses whose classes come back.
            return await _ExchangeService.PostAsParams<List<ClassModel>>($"{GetBaseResource()}/GetTeacherClasses", new { });
        }
    }
}

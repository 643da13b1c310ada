/*
 * Client-side proxy for teacher records under api/Teacher: Get sends one id and GetAll sends an
 * empty object, each through PostAsParams on the injected IRestServiceClient, with the result
 * returned as is.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public class TeacherService : ITeacherService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Teacher";
        }

        public TeacherService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<ExchangeResult<TeacherModel>> Get(int id)
        {
            // For example, Get(3) posts to api/Teacher/Get with the single parameter id = 3.
            return await _ExchangeService.PostAsParams<TeacherModel>($"{GetBaseResource()}/Get", new { id });
        }

        public async Task<ExchangeResult<List<TeacherModel>>> GetAll()
        {
            return await _ExchangeService.PostAsParams<List<TeacherModel>>($"{GetBaseResource()}/GetAll", new { });
        }
    }
}

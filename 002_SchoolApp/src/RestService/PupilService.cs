/*
 * Client-side proxy for pupil data under api/Pupil, sending parameters through PostAsParams on the
 * injected IRestServiceClient; GetAllByClass also reads the signed-in user from the session.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using FreshMvvm;
using SchoolApp.Base.Session;

namespace SchoolApp.RestService
{
    public class PupilService : IPupilService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Pupil";
        }

        public PupilService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<ExchangeResult<PupilModel>> Get(int id)
        {
            return await _ExchangeService.PostAsParams<PupilModel>($"{GetBaseResource()}/Get", new { id });
        }

        public async Task<ExchangeResult<List<PupilModel>>> GetAll(int? classId)
        {
            // classId is nullable and is forwarded as given, null included; nothing here turns
            // null into a default.
            return await _ExchangeService.PostAsParams<List<PupilModel>>($"{GetBaseResource()}/GetAll", new { classId = classId});
        }

        public async Task<ExchangeResult<List<ClassPupilModel>>> GetAllByClass(bool includeAllPupil)
        {
            // Resolves ISession from the FreshMvvm container on each call; the session's Account
            // and CurrentUser must be set first, or the member chain throws a
            // NullReferenceException.
            string id = FreshIOC.Container.Resolve<ISession>().Account.CurrentUser.ID;
            return await _ExchangeService.PostAsParams<List<ClassPupilModel>>($"{GetBaseResource()}/GetAllByClass", new { id = id, includeAllPupil = includeAllPupil});
        }
    }
}

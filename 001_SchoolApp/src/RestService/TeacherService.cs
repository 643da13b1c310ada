/*
 * Reads teacher data: a pupil's teachers, the full teacher list and the signed-in user's teacher
 * profile. Each public method asks CacheManager for a value under a fixed key. It also passes a
 * delegate that calls the "api/Teacher" endpoint when the cache cannot supply that value. Entries
 * are kept for six hours for the per-pupil list and two hours for the other two.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;
using System.Collections.Generic;

namespace SchoolApp.RestService
{
    public class TeacherService : ITeacherService
    {
        private readonly IRestServiceClient _ExchangeService;
        private string GetBaseResource() => "api/Teacher";

        public TeacherService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }
        public async Task<List<PupilTeacherModel>> GetTeacherList(int pupilID)
        {
            // The pupil ID is part of the key, so each pupil's teacher list is cached separately.
            return await CacheManager.Instance.GetCacheOrServiceValue(
                 $"TeacherService|GetTeacherList|{pupilID}",
                 async () => await GetTeacherListAsync(pupilID),
                 TimeSpan.FromHours(6));
        }
        public async Task<List<TeacherModel>> GetAll()
        {
            // This key has no parameters, so a single cached entry answers every call until it
            // expires.
            return await CacheManager.Instance.GetCacheOrServiceValue(
                 $"TeacherService|GetAll",
                 async () => await GetAllAsync(),
                 TimeSpan.FromHours(2));
        }
        public async Task<TeacherProfileModel> GetProfileByUser()
        {
            // Like GetAll, this uses a fixed key with no user part, so a single entry serves every
            // call within two hours.
            return await CacheManager.Instance.GetCacheOrServiceValue(
                 $"TeacherService|GetProfileByUser",
                 async () => await GetProfileByUserAsync(),
                 TimeSpan.FromHours(2));
        }

        /// <summary>
        /// The pupil ID goes out as parameters of a POST, while the profile call uses GET.
        /// </summary>
        private async Task<ExchangeResult<List<PupilTeacherModel>>> GetTeacherListAsync(int pupilID)
        {
            return await _ExchangeService.PostAsParams<List<PupilTeacherModel>>($"{GetBaseResource()}/GetTeacherList", new { pupilID }, ConnectionMissingAction.ConnectionMessage, false, 1);
        }
        private async Task<ExchangeResult<List<TeacherModel>>> GetAllAsync()
        {
            return await _ExchangeService.PostAsParams<List<TeacherModel>>($"{GetBaseResource()}/GetAll", new { }, ConnectionMissingAction.ConnectionMessage, false, 1);
        }
        private async Task<ExchangeResult<TeacherProfileModel>> GetProfileByUserAsync()
        {
            return await _ExchangeService.Get<TeacherProfileModel>($"{GetBaseResource()}/GetProfileByUser", new { }, ConnectionMissingAction.ConnectionMessage, false, 1);
        }
    }
}

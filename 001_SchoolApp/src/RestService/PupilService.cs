/*
 * Gives the app access to the server's pupil endpoints under "api/Pupil", mostly as cached reads
 * through CacheManager. GetAllByUser and GetAllListByUser share the FetchPupilFromServer flag on
 * CacheManager. When the flag is set, the next of these reads passes a null keep span instead of
 * four hours, then clears the flag. A cached call consumes the flag even if it was set for the
 * other method. GetWorkshopAvailablePupils calls the REST client directly without caching.
 */
namespace SchoolApp.RestService
{
    using SchoolApp.Base.RestService;
    using SchoolApp.Shared.Models;
    using SchoolApp.Synchronization;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class PupilService : IPupilService
    {
        /// <summary>
        /// Set once in the constructor and used by every server call in this class.
        /// </summary>
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Pupil";
        }

        public PupilService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }
        /// <summary>
        /// With fetchFromServer true, GetServiceOrCacheValue is used with the same key as the
        /// cached path, and the method returns early, so FetchPupilFromServer is neither read nor
        /// cleared. The key includes type through GetHashCode and includeAllPupil as "True" or
        /// "False".
        /// </summary>
        public async Task<List<ClassPupilModel>> GetAllByUser(bool includeAllPupil, ClassPupilGetType type, bool fetchFromServer = false)
        {
            if (fetchFromServer)
            {
                return await CacheManager.Instance.GetServiceOrCacheValue(
                    $"{nameof(PupilService)}|{nameof(GetAllByUser)}|{type.GetHashCode()}|{includeAllPupil.ToString()}",
                    async () => await GetAllByUserAsync(includeAllPupil, type));
            }
            // Four hours by default; when FetchPupilFromServer is set, null is passed instead.
            TimeSpan? keepCacheTimeSpan = null;
            if (!CacheManager.Instance.FetchPupilFromServer)
            {
                keepCacheTimeSpan = TimeSpan.FromHours(4);
            }
            var result = await CacheManager.Instance.GetCacheOrServiceValue<List<ClassPupilModel>>(
                $"{nameof(PupilService)}|{nameof(GetAllByUser)}|{type.GetHashCode()}|{includeAllPupil.ToString()}",
                async () => await GetAllByUserAsync(includeAllPupil, type), keepCacheTimeSpan, true);

            // Cleared after every completed cached read, so only one call sees the flag; if the
            // read throws, the flag stays set.
            CacheManager.Instance.FetchPupilFromServer = false;
            return result;
        }

        /// <summary>
        /// Same flag handling as GetAllByUser, with its own method name in the key so the two list
        /// shapes never share a cache entry.
        /// </summary>
        public async Task<List<ClassPupilListModel>> GetAllListByUser(bool includeAllPupil, ClassPupilGetType type)
        {
            TimeSpan? keepCacheTimeSpan = null;
            if (!CacheManager.Instance.FetchPupilFromServer)
            {
                keepCacheTimeSpan = TimeSpan.FromHours(4);
            }
            var result = await CacheManager.Instance.GetCacheOrServiceValue(
                $"{nameof(PupilService)}|{nameof(GetAllListByUser)}|{type.GetHashCode()}|{includeAllPupil.ToString()}",
                async () => await GetAllListByUserAsync(includeAllPupil, type), keepCacheTimeSpan, true);

            CacheManager.Instance.FetchPupilFromServer = false;
            return result;
        }

        /// <summary>
        /// A null classId adds nothing after the last separator, so the key is
        /// "PupilService|GetAll|". The data is kept for two hours.
        /// </summary>
        public async Task<List<PupilModel>> GetAll(int? classId)
        {
            return await CacheManager.Instance.GetCacheOrServiceValue($"{nameof(PupilService)}|{nameof(GetAll)}|{classId}",
                async () => await GetAllAsync(classId), TimeSpan.FromHours(2), true);
        }

        /// <summary>
        /// A single key with no arguments, so one photo list is cached for every caller, with a
        /// four-hour span.
        /// </summary>
        public async Task<List<PersonPhotoModel>> GetPupilPhoto()
        {
            return await CacheManager.Instance.GetCacheOrServiceValue($"{nameof(PupilService)}|{nameof(GetPupilPhoto)}",
                async () => await GetPupilPhotoAsync(), TimeSpan.FromHours(4), true);
        }
        /// <summary>
        /// Not cached. Passes InternetConnectionPage as the action for a missing connection, unlike
        /// the cached reads.
        /// </summary>
        public async Task<ExchangeResult<WorkshopAvailablePupilModel>> GetWorkshopAvailablePupils(int workshopTimetableID)
        {
            var result = await _ExchangeService.Get<WorkshopAvailablePupilModel>($"{GetBaseResource()}/{nameof(GetWorkshopAvailablePupils)}", new { workshopTimetableID },
                ConnectionMissingAction.InternetConnectionPage);

            return result;
        }
        #region Http Provider

        private async Task<ExchangeResult<List<PupilModel>>> GetAllAsync(int? classId)
        {
            var result = await _ExchangeService.PostAsParams<List<PupilModel>>(
                $"{GetBaseResource()}/GetAll", new { classId });

            return result;
        }

        private async Task<ExchangeResult<List<PersonPhotoModel>>> GetPupilPhotoAsync()
        {
            // An empty anonymous object is passed, so no query values are sent.
            var result = await _ExchangeService.Get<List<PersonPhotoModel>>(
                $"{GetBaseResource()}/GetPupilPhoto", new { });

            return result;
        }

        private async Task<ExchangeResult<List<ClassPupilModel>>> GetAllByUserAsync(bool includeAllPupil, ClassPupilGetType type)
        {
            var result = await _ExchangeService.Get<List<ClassPupilModel>>(
                $"{GetBaseResource()}/GetAllByUser", new { includeAllPupil, type });

            return result;
        }

        private async Task<ExchangeResult<List<ClassPupilListModel>>> GetAllListByUserAsync(bool includeAllPupil, ClassPupilGetType type)
        {
            var result = await _ExchangeService.Get<List<ClassPupilListModel>>(
                $"{GetBaseResource()}/GetAllListByUser", new { includeAllPupil, type });

            return result;
        }
        #endregion
    }

}

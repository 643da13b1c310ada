/*
 * Reads a class's presence for a week and a pupil's presence view cache-first, and saves presence
 * changes, then copies them into the cached weekly data. The weekly key holds the value of
 * StartOfWeek(Monday) for the date, not the date itself, so every date that maps to the same week
 * start shares one cache entry. The server request still carries the actual date.
 * SavePupilPresence patches the cache only when the server returns true. SavePupilPresenceCache
 * rewrites only the weekly entries. It leaves the per-pupil view entries untouched.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System.Globalization;
using Akavache;
using System.Reactive.Linq;
using Sentry;

namespace SchoolApp.RestService
{
    public class PupilPresence2Service
        : IPupilPresence2Service
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/PupilPresence2";
        }

        public PupilPresence2Service(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task GetPupilPresence(int classID, DateTime date, Action<PupilPresenceData> resultMethod)
        {
            var cacheDate = date.StartOfWeek(DayOfWeek.Monday);
            // The week key's text must match the search string built in SavePupilPresenceCache, or
            // saved changes will not reach the cached week.
            var key = "PupilPresenceService|GetPupilPresence|" + classID.ToString()+"|"
                +cacheDate.ToFormattedString();
            await CacheManager.Instance.GetCacheThenServiceValue(key
                , async () => { return await GetPupilPresenceAsync(classID, date); }
                , resultMethod,true);
        }

        public async Task GetPupilPresenceView(int pupilID, Action<PupilPresenceViewData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue("PupilPresenceService|GetPupilPresenceView|" 
                                                                 + pupilID.ToString()
                , async () => { return await GetPupilPresenceViewAsync(pupilID); }
                , resultMethod,true);
        }

        private async Task<ExchangeResult<PupilPresenceData>> GetPupilPresenceAsync(int classID, DateTime date)
        {
            return await _ExchangeService.Get<PupilPresenceData>
                (GetBaseResource() + "/GetPupilPresence"
                , new { ClassID = classID, Date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) }
                , ConnectionMissingAction.ConnectionMessage);
        }

        private async Task<ExchangeResult<PupilPresenceViewData>> GetPupilPresenceViewAsync(int pupilID)
        {
            return await _ExchangeService.Get<PupilPresenceViewData>
                (GetBaseResource() + "/GetPupilPresenceView", new { PupilID = pupilID }
                , ConnectionMissingAction.ConnectionMessage);
        }

        public async Task<ExchangeResult<bool>> SavePupilPresence(PupilPresenceSaveData model, int classID, DateTime date)
        {
            var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/SavePupilPresence", model
                , ConnectionMissingAction.InternetConnectionPage);
            // A null result or a false Content skips the cache patch.
            if(result?.Content ?? false)
            {
                await SavePupilPresenceCache(model, classID, date);
            }
            
            return result;
        }

        private async Task SavePupilPresenceCache(PupilPresenceSaveData model, int classID, DateTime date)
        {
            try
            {
                var cacheDate = date.StartOfWeek(DayOfWeek.Monday);
                var cache = CacheManager.Instance.Cache.Value;
                // The class ID sits between pipes, so the key for class 1 does not match that of
                // class 11, and "GetPupilPresenceView|" keys are not matched either.
                var keyList = (await cache.GetAllKeys()).ToList()
                    .Where(x => x.Contains("PupilPresenceService|GetPupilPresence|" + classID.ToString()+"|"
                        +cacheDate.ToFormattedString()))
                    .ToList();
                foreach (var key in keyList)
                {
                    var data = await cache.GetObject<PupilPresenceData>
                        (key);
                    var valueChanged = false;
                    if (data?.PupilPresenceList != null)
                    {
                        foreach(var presence in data.PupilPresenceList)
                        {
                            // A cached row is paired with a saved row by pupil ID and day; if the
                            // saved list holds duplicates, the first one wins. Saved rows with no
                            // cached counterpart are not added to the cache.
                            var savePresence = model.PupilPresenceList
                                .FirstOrDefault(x => x.PupilID == presence.PupilID
                                    && x.Day == presence.Day);
                            if(savePresence != null)
                            {
                                // Only absence type, presence flag and comment are copied; other
                                // fields of the cached row keep their values.
                                presence.AbsenceType = savePresence.AbsenceType;
                                presence.IsPresent = savePresence.IsPresent;
                                presence.Comment = savePresence.Comment;
                                valueChanged = true;
                            }
                        }
                    }
                    // A key is written back only if at least one row changed.
                    if (valueChanged)
                    {
                        await cache.InsertObject(key, data);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so SavePupilPresence still returns the server
                // result.
                SentrySdk.CaptureException(ex);
            }
        }
    }
}

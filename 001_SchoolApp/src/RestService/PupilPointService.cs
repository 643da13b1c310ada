/*
 * Reads a pupil's point list cache-first and, after a save the server accepts, appends the saved
 * point to the cached lists so later cached reads include it. GetPupilPointList gives CacheManager
 * a key built from the pupil ID and a delegate that calls the REST endpoint. SavePupilPoint posts
 * first and calls SavePupilPointCache only on a positive server result. The key text built in
 * GetPupilPointList must stay in step with the suffix that SavePupilPointCache searches for.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using Akavache;
using System.Reactive.Linq;
using Sentry;

namespace SchoolApp.RestService
{
    public class PupilPointService
        : IPupilPointService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/PupilPoint";
        }

        public PupilPointService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task GetPupilPointList(int pupilID, Action<PupilPointData> resultMethod)
        {
            // For pupil 12 the key ends in "|GetPupilPointList|12", which is the suffix the cache
            // patch looks for.
            var key = "PupilPointService|GetPupilPointList|" + pupilID.ToString();
            await CacheManager.Instance.GetCacheThenServiceValue(key
                , async () => { return await GetPupilPointListAsync(pupilID); }
                , resultMethod,true);
        }

        private async Task<ExchangeResult<PupilPointData>> GetPupilPointListAsync(int pupilID)
        {
            return await _ExchangeService.Get<PupilPointData>
                (GetBaseResource() + "/GetPupilPointList", new { PupilID = pupilID }
                , ConnectionMissingAction.ConnectionMessage);
        }

        public async Task<ExchangeResult<int>> SavePupilPoint(PupilPointSaveModel model)
        {
            var result = await _ExchangeService.Post<int>
                (GetBaseResource() + "/SavePupilPoint", model, ConnectionMissingAction.InternetConnectionPage);

            // A null result, or a Content of zero or below, compares as false here, so the cache
            // is patched only after the server accepts the save.
            if (result?.Content > 0)
            {
                await SavePupilPointCache(model);
            }
            
            return result;
        }

        private async Task SavePupilPointCache(PupilPointSaveModel model)
        {
            try
            {
                var cache = CacheManager.Instance.Cache.Value;
                // Keys are matched on their ending, so a key for pupil 12 does not match
                // pupils 120, 121 and so on; entries that do not hold the point type are left
                // unchanged.
                var keyList = (await cache.GetAllKeys()).ToList()
                    .Where(x => x.EndsWith("PupilPointService|GetPupilPointList|" 
                                           + model.PupilID.ToString(), StringComparison.Ordinal))
                    .ToList();
                // Each cached key whose ending matches is patched separately.
                foreach (var key in keyList)
                {
                    var data = await cache.GetObject<PupilPointData>
                        (key);
                    var valueChanged = false;
                    if (data?.TypePointList != null)
                    {
                        var typePoint = data.TypePointList.FirstOrDefault(x
                            =>x.ID == model.PointTypeID);
                        if (typePoint?.TypePupilPointList != null)
                        {
                            // The entry is built only from the point, comment and date and is
                            // appended to the end of the list; a second successful save of the
                            // same values appends a second entry.
                            typePoint.TypePupilPointList.Add
                                (new TypePupilPointModel
                                { Point = model.Point, Comment = model.Comment,
                                    Date = model.Date});
                            valueChanged = true;
                        }
                    }
                    if (valueChanged)
                    {
                        // Only changed entries are written back, so keys whose data lacked the
                        // list are not rewritten.
                        await cache.InsertObject(key, data);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while patching are reported and swallowed, so SavePupilPoint still
                // returns the server result.
                SentrySdk.CaptureException(ex);
            }
        }
    }
}

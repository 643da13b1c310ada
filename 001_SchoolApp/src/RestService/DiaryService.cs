/*
 * Reads class diary lists, lesson mark sheets, and pupil progress and marks from api/Diary, and
 * saves changed marks back to it. Reads go through CacheManager in two ways: callback methods pass
 * a key, a request lambda and resultMethod, while the lesson mark methods await a
 * DiaryLessonMarkData result for a key built from every argument. After a successful save, the
 * cached lesson mark sheets are rewritten in place, so that reads served from the cache show the
 * saved marks. That rewrite finds entries by searching all cache keys for the method names used in
 * the lesson mark keys, which ties those key formats to the save path.
 */
using Akavache;
using System.Reactive.Linq;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{

    #region Service
    public class DiaryService : IDiaryService
    {
        private readonly IRestServiceClient _ExchangeService;
        private string GetBaseResource()
        {
            return "api/Diary";
        }
        public DiaryService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;           
        }
       
        /// <summary>
        /// The key has no arguments, so one cached diary list is shared by every call.
        /// </summary>
        public async Task GetDisciplineDiaryList(Action<DiaryData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue("DiaryService|GetDisciplineDiaryList", async () =>
            {
                return await GetDisciplineDiaryListAsync();
            }, resultMethod);
        }        

        /// <summary>
        /// The key holds disciplineID, id and the dates, so each date range has its own cache entry.
        /// </summary>
        public async Task<DiaryLessonMarkData> GetDisciplineDiaryClassLessonList(int disciplineID, int id, DateTime startDate, DateTime endDate)
        {
            // Dates are written as Ticks, so two dates that differ only in time of day still give
            // different keys. The method-name part of this string must stay as it is, because
            // SaveClassDiaryListCache searches keys for it.
            return await CacheManager.Instance.GetServiceOrCacheValue($"DiaryService|GetDisciplineDiaryClassLessonList|{disciplineID}|{id}|{startDate.Ticks}|{endDate.Ticks}", async () =>
            {
                return await GetDisciplineDiaryClassLessonListAsync(disciplineID, id,startDate,endDate);
            });
        }
        public async Task<DiaryLessonMarkData> GetDisciplineDiaryClassGroupLessonList(int disciplineID, int id , DateTime startDate,DateTime endDate)
        {
            // Like the class lesson key, this one holds the dates, and the save-cache update
            // matches it by its prefix.
            return await CacheManager.Instance.GetServiceOrCacheValue($"DiaryService|GetDisciplineDiaryClassGroupLessonList|{disciplineID}|{id}|{startDate.Ticks}|{endDate.Ticks}", async () =>
            {
                return await GetDisciplineDiaryClassGroupLessonListAsync(disciplineID, id,startDate,endDate);
            });
        }
        public async Task<DiaryLessonMarkData> GetDisciplineDiaryClassCourseLessonList(int disciplineID, int id, int schoolPeriodID)
        {
            // schoolPeriodID is in the key, so each period for the same discipline and
            // id has its own cache entry.
            return await CacheManager.Instance.GetServiceOrCacheValue($"DiaryService|GetDisciplineDiaryClassCourseLessonList|{disciplineID}|{id}|{schoolPeriodID}", async () =>
            {
                return await GetDisciplineDiaryClassCourseLessonListAsync(disciplineID, id, schoolPeriodID);
            });
        }

        public async Task GetPupilProgress(int pupilID, Action<PupilProgressData> resultMethod)
        {
            // The key holds the pupil ID, so progress for pupil 12 and pupil 13 is cached apart.
            await CacheManager.Instance.GetCacheThenServiceValue($"DiaryService|GetPupilProgress|{pupilID}", async () =>
             {
                 return await GetPupilProgressAsync(pupilID);
             }, resultMethod);
        }

        public async Task GetPupilMarkList(int pupilID, Action<PupilMarkData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue($"DiaryService|GetPupilMarkList|{pupilID}", async () =>
             {
                 return await GetPupilMarkListAsync(pupilID);
             }, resultMethod);
        }

        private async Task<ExchangeResult<DiaryData>> GetDisciplineDiaryListAsync()
        {
            return await _ExchangeService.Get<DiaryData>(GetBaseResource() + "/GetDisciplineDiaryList", new { });
        }       

        /// <summary>
        /// The dates go into the request as DateTime values, while the cache key uses their Ticks.
        /// </summary>
        private async Task<ExchangeResult<DiaryLessonMarkData>> GetDisciplineDiaryClassLessonListAsync(int disciplineID, int id, DateTime startDate,DateTime endDate)
        {
            return await _ExchangeService.Get<DiaryLessonMarkData>(GetBaseResource() + "/GetDisciplineDiaryClassLessonList", new { disciplineID, id ,startDate,endDate });
        }
        private async Task<ExchangeResult<DiaryLessonMarkData>> GetDisciplineDiaryClassGroupLessonListAsync(int disciplineID, int id ,DateTime startDate,DateTime endDate)
        {
            return await _ExchangeService.Get<DiaryLessonMarkData>(GetBaseResource() + "/GetDisciplineDiaryClassGroupLessonList", new { disciplineID, id ,startDate,endDate});
        }

        private async Task<ExchangeResult<DiaryLessonMarkData>> GetDisciplineDiaryClassCourseLessonListAsync(int disciplineID, int id, int schoolPeriodID)
        {
            return await _ExchangeService.Get<DiaryLessonMarkData>(GetBaseResource() + "/GetDisciplineDiaryClassCourseLessonList", new { disciplineID, id, schoolPeriodID });
        }

        private async Task<ExchangeResult<PupilProgressData>> GetPupilProgressAsync(int pupilID)
        {
            return await _ExchangeService.Get<PupilProgressData>(GetBaseResource() + "/GetPupilProgress", new { pupilID });
        }

        private async Task<ExchangeResult<PupilMarkData>> GetPupilMarkListAsync(int pupilID)
        {
            // Unlike the other diary reads, which use Get, this one uses PostAsParams.
            return await _ExchangeService.PostAsParams<PupilMarkData>(GetBaseResource() + "/GetPupilMarkList", new { pupilID });
        }

        /// <summary>
        /// Sınıfın günlüğe değerleri kaydedilir
        /// </summary>
        /// <param name="lessonType"></param>
        /// <param name="changedMarkList"></param>
        /// <returns></returns>
        public async Task<ExchangeResult<bool>> SaveClassDiaryList(LessonType lessonType, List<DiaryLessonPupilMarkSaveModel> changedMarkList)
        {

            // The lesson type and the changed marks are wrapped into one request body.
            DiaryDisciplineClassSaveModel model = new DiaryDisciplineClassSaveModel()
            {
                LessonType = lessonType,
                ChangedMarkList = changedMarkList
            };

            // The save uses Post and passes ConnectionMissingAction.InternetConnectionPage. The
            // result is returned unchanged whether or not the cache update runs.
            var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/SaveClassDiaryList", model, ConnectionMissingAction.InternetConnectionPage);

            // A null result, or a false or null Content, skips the cache update, so cached sheets
            // change only after the server reports success.
            if (result?.Content ?? false)
            {
                //Cachdeki verinin güncellenmesi gerekiyor. Böylece uygulamayı kapatıp açınca cachten aynı değerler gelecek.
                await SaveClassDiaryListCache(lessonType, changedMarkList);
            }

            return result;
        }

        /// <summary>
        /// Cachdeki veriyi güncellemek için bulunuyor.
        /// </summary>
        /// <returns></returns>
        private async Task SaveClassDiaryListCache(LessonType lessonType, List<DiaryLessonPupilMarkSaveModel> saveModel)
        {
            // Any failure while rewriting the cache is sent to Sentry and swallowed, so it never
            // alters the result SaveClassDiaryList returns.
            try
            {
                //İlgili kayıt sınıf dispinin kaydedilmesi olduğundan. Cacholarından ders cache'de olanlar çekiliyor.
                var cacheKeyContainsList = (await CacheManager.Instance.Cache.Value.GetAllKeys()).Where(x =>
                (lessonType == LessonType.Class && (x.Contains("DiaryService|GetDisciplineDiaryClassLessonList") || x.Contains("DiaryService|GetDisciplineDiaryClassGroupLessonList")))
                 || (lessonType == LessonType.Course && x.Contains("DiaryService|GetDisciplineDiaryClassCourseLessonList"))).ToList();

                //Caceli eklenen mark'ın hangi derse ait olduğunu bulmak için bu id ile kontrol edilecek.
                var timetableID = saveModel.FirstOrDefault()?.ClassLessonTimetableID;

                foreach (var cacheKey in cacheKeyContainsList)
                {
                    // If the cached object or its mark list is null, timetable below is null and
                    // this key is skipped.
                    var cache = await CacheManager.Instance.Cache.Value.GetObject<DiaryLessonMarkData>(cacheKey);

                    bool isCacheChange = false;

                    //Kaydetmeye çalıştığım timetable cache'ymde varsa, değerleri atıcam.
                    var timetable = cache?.DiaryDisciplineLessonMarkList?.FirstOrDefault(x => x.LessonTimetableID == timetableID);

                    if (timetable != null)
                    {
                        // Each saved mark is matched by the pair of MarkTypeID and PupilID. A
                        // match has its value and mark overwritten, with a null Mark stored as 0.
                        // A miss is appended as a new row with ID 0.
                        foreach (var mark in saveModel)
                        {
                            var foundMark = timetable.DiaryLessonPupilMarkList.FirstOrDefault(x => x.MarkTypeID == mark.MarkTypeID && x.PupilID == mark.PupilID);

                            if (foundMark != null)
                            {
                                foundMark.MarkTypeValueID = mark.MarkTypeValueID;                                
                                foundMark.Mark = mark.Mark ?? 0;
                            }
                            else
                            {
                                timetable.DiaryLessonPupilMarkList.Add(new DiaryLessonPupilMarkModel()
                                {
                                    ClassLessonTimetablePupilMarkID = 0,//Yeni eklenen
                                    Mark = mark.Mark ?? 0,
                                    MarkTypeID = mark.MarkTypeID,
                                    MarkTypeValueID = mark.MarkTypeValueID,
                                    PupilID = mark.PupilID,
                                    ClassCharacteristicIDs = mark.ClassCharacteristicIDs
                                });
                            }
                        }

                        //Çocuğun kaldırılıp kaldırılmadığını kontrol ediciz.
                        List<DiaryLessonPupilMarkModel> removeList = new List<DiaryLessonPupilMarkModel>();
                        // After this pass the sheet keeps only the rows whose MarkTypeID and
                        // PupilID pair appears in the saved list. Example: cached rows for pupils
                        // 5 and 9 and saved marks for pupils 5 and 7, all of one mark type, leave
                        // pupil 5 updated, pupil 7 added and pupil 9 removed.
                        foreach (var mark in timetable.DiaryLessonPupilMarkList)
                        {
                            //Kaydetmek için foreach yaptığım mark'ın içinde , eski mark yoksa remove edecem.
                            if (!saveModel.Any(x => x.MarkTypeID == mark.MarkTypeID && x.PupilID == mark.PupilID))
                            {
                                removeList.Add(mark);
                            }
                        }

                        // Removal runs after the enumeration, because removing from a List while a
                        // foreach walks it throws InvalidOperationException.
                        removeList.ForEach(x => timetable.DiaryLessonPupilMarkList.Remove(x));

                        
                        isCacheChange = true;
                    }

                    // Only sheets that held the saved timetable are written back under their own
                    // key; other matched keys are left as they were.
                    if (isCacheChange)
                        await CacheManager.Instance.Cache.Value.InsertObject(cacheKey, cache);

                }
            }
            catch (Exception ex)
            {
                Sentry.SentrySdk.CaptureException(ex);
            }
        }
    }
    #endregion
}

/*
 * Sends timetable-item requests to the "api/TimetableItem" resource through an injected REST
 * client. Reads go through the shared cache manager, keyed by timetable and pupil. Writes are
 * posted directly, with the connection-missing action set to the internet connection page. After a
 * homework save succeeds, cached daybook, timetable-item and lesson-task entries for that lesson
 * are patched in place, so screens built from the cache show the new answer and status without
 * another fetch.
 */
using SchoolApp.Base.RestService;
using System.Reactive.Linq;
using SchoolApp.Shared.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Akavache;
using Sentry;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService
{
    public class TimetableItemService : ITimetableItemService
    {
        private readonly IRestServiceClient _ExchangeService;
        /// <summary>
        /// Every endpoint path is built by appending an action segment to this prefix, e.g.
        /// "api/TimetableItem/SaveTimetableItem".
        /// </summary>
        private string GetBaseResource() { return "api/TimetableItem"; }

        public TimetableItemService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        /// <summary>
        /// The cache key ends with a pipe after the pupil ID, e.g. timetable 12 and pupil 5 give
        /// "TimetableItemService|GetTimetableItem|12|5|". The type parameter is not part of the
        /// key, so requests that differ only by type share one entry. SaveTimetableHomeworkCache
        /// depends on this exact key layout.
        /// </summary>
        public async Task GetTimetableItem(int timetableID, int pupilID, TimetableType type, Action<TimetableItemViewModel> resultMethod)
        {
            //get the results
            await CacheManager.Instance.GetCacheThenServiceValue("TimetableItemService|GetTimetableItem|" + timetableID + "|" + pupilID + "|",
                                  async () => { return await GetTimetableItemAsync(timetableID, pupilID, type); },
                                  resultMethod,
                                  true);

        }

        /// <summary>
        /// Posts the ID and type as parameters and returns the edit model wrapped in the exchange
        /// result.
        /// </summary>
        public async Task<ExchangeResult<TimetableItemEditModel>> EditTimetableItem(int timetableID, TimetableType type)
        {
            return await _ExchangeService.PostAsParams<TimetableItemEditModel>(GetBaseResource() + "/EditTimetableItem", new { timetableID, type });
        }

        /// <summary>
        /// This is the service fetch that GetTimetableItem hands to the cache manager.
        /// </summary>
        private async Task<ExchangeResult<TimetableItemViewModel>> GetTimetableItemAsync(int timetableID, int pupilID, TimetableType type)
        {
            return await _ExchangeService.Get<TimetableItemViewModel>(GetBaseResource() + "/GetTimetableItem", new { timetableID, pupilID, type });
        }

        public async Task<ExchangeResult<bool>> SaveTimetableItem(TimetableItemModel model)
        {
            return await _ExchangeService.Post<bool>(GetBaseResource() + "/SaveTimetableItem", model, ConnectionMissingAction.InternetConnectionPage);
        }

        public async Task<ExchangeResult<bool>> SaveTimetableHomework(TimetableHomeworkModel model, int timetableID, bool isLastHomework)
        {
            var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/SaveTimetableHomework", model, ConnectionMissingAction.InternetConnectionPage);

            // The null-conditional check means a null result or a false content skips the cache
            // update. The server result is returned unchanged either way.
            if (result?.Content == true)
            {
                await SaveTimetableHomeworkCache(model, timetableID, isLastHomework);
            }

            return result;
        }

        /// <summary>
        /// Same flow as SaveTimetableHomework, posted to the workshop endpoint, and patching the
        /// same cache entries on success.
        /// </summary>
        public async Task<ExchangeResult<bool>> SaveWorkshopTimetableHomework(TimetableHomeworkModel model, int timetableID, bool isLastHomework)
        {
            var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/SaveWorkshopTimetableHomework", model, ConnectionMissingAction.InternetConnectionPage);

            if (result?.Content == true)
            {
                await SaveTimetableHomeworkCache(model, timetableID, isLastHomework);
            }

            return result;
        }

        /// <summary>
        /// Posts only and leaves all cached entries as they are.
        /// </summary>
        public async Task<ExchangeResult<bool>> SaveTimetableCourseHomework(TimetableHomeworkModel model)
        {
            return await _ExchangeService.Post<bool>(GetBaseResource() + "/SaveTimetableCourseHomework", model, ConnectionMissingAction.InternetConnectionPage);
        }

        public async Task<ExchangeResult<bool>> AddPupilToWorkshop(AddPupilToWorkshopModel model)
        {
            return await _ExchangeService.Post<bool>(GetBaseResource() + "/AddPupilToWorkshop", model, ConnectionMissingAction.InternetConnectionPage);
        }

        /// <summary>
        /// Copies the course lesson, answer, answer files and status from the saved model into
        /// every matching cached object. Entries are written back only when at least one field was
        /// changed.
        /// </summary>
        private async Task SaveTimetableHomeworkCache(TimetableHomeworkModel model, int timetableID, bool isLastHomework)
        {
            try
            {
                // Awaiting the observables returned by the cache works through
                // System.Reactive.Linq.
                var cache = CacheManager.Instance.Cache.Value;

                // The key list is read once and reused for all three cache families below.
                var keys = await cache.GetAllKeys();

                //DaybookStudent
                var daybookSubkeys = keys.Where(x => x.Contains("PupilDaybookService|GetPupilDaybook|")).ToList();

                foreach (var subkey in daybookSubkeys)
                {
                    var pupilDaybook = await cache.GetObject<PupilDaybookData>(subkey);

                    var saved = false;
                    if (pupilDaybook?.DaybookLessonList != null)
                    {
                        foreach (var daybookLesson in pupilDaybook.DaybookLessonList)
                        {
                            if (daybookLesson.LessonID == timetableID)
                            {
                                // isLastHomework chooses which homework slot receives the update.
                                // A lesson whose chosen slot is null is left unchanged.
                                if (isLastHomework && daybookLesson.LastHomework != null)
                                {
                                    daybookLesson.LastHomework.CourseLesson = model.CourseLesson;
                                    daybookLesson.LastHomework.HomeworkAnswer = model.HomeworkAnswer;
                                    daybookLesson.LastHomework.HomeworkAnswerFiles = model.HomeworkAnswerFiles;
                                    daybookLesson.LastHomework.HomeworkStatus = model.HomeworkStatus;
                                    saved = true;
                                }

                                if (!isLastHomework && daybookLesson.Homework != null)
                                {
                                    daybookLesson.Homework.CourseLesson = model.CourseLesson;
                                    daybookLesson.Homework.HomeworkAnswer = model.HomeworkAnswer;
                                    daybookLesson.Homework.HomeworkAnswerFiles = model.HomeworkAnswerFiles;
                                    daybookLesson.Homework.HomeworkStatus = model.HomeworkStatus;
                                    saved = true;
                                }
                            }
                        }
                    }
                    // Without an insert, the changes made to the deserialized object would stay in
                    // memory and never reach the cache.
                    if (saved)
                    {
                        await cache.InsertObject<PupilDaybookData>(subkey, pupilDaybook);
                    }
                }

                //TimetableItem
                var itemSubkeys = keys.Where(x => x.Contains("TimetableItemService|GetTimetableItem|" + timetableID.ToString() + "|")).ToList();

                foreach (var subkey in itemSubkeys)
                {
                    var timetableItem = await cache.GetObject<TimetableItemViewModel>(subkey);
                    var saved = false;
                    // Timetable items always take the update in Homework, whatever the value of
                    // isLastHomework.
                    if (timetableItem?.Homework != null)
                    {
                        timetableItem.Homework.CourseLesson = model.CourseLesson;
                        timetableItem.Homework.HomeworkAnswer = model.HomeworkAnswer;
                        timetableItem.Homework.HomeworkAnswerFiles = model.HomeworkAnswerFiles;
                        timetableItem.Homework.HomeworkStatus = model.HomeworkStatus;
                        saved = true;
                    }
                    if (saved)
                    {
                        await cache.InsertObject<TimetableItemViewModel>(subkey, timetableItem);
                    }
                }

                //PupilLessonTask
                var taskSubkeys = keys.Where(x => x.Contains("PupilDaybookService|GetPupilLessonTask|")).ToList();

                // Lesson tasks are matched by LessonID across all cached task lists, like the
                // daybook entries above.
                foreach (var subkey in taskSubkeys)
                {
                    var pupilLessonTask = await cache.GetObject<PupilLessonTaskData>(subkey);
                    var saved = false;
                    if (pupilLessonTask?.LessonTaskList != null)
                    {
                        foreach (LessonTaskModel lessonTask in pupilLessonTask.LessonTaskList)
                        {
                            if (lessonTask.LessonID == timetableID)
                            {
                                lessonTask.Homework.CourseLesson = model.CourseLesson;
                                lessonTask.Homework.HomeworkAnswer = model.HomeworkAnswer;
                                lessonTask.Homework.HomeworkAnswerFiles = model.HomeworkAnswerFiles;
                                lessonTask.Homework.HomeworkStatus = model.HomeworkStatus;
                                saved = true;
                            }
                        }
                    }
                    if (saved)
                    {
                        await cache.InsertObject<PupilLessonTaskData>(subkey, pupilLessonTask);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to Sentry and not rethrown. A failed cache patch therefore
                // leaves the already-returned server result unaffected.
                SentrySdk.CaptureException(ex);
            }
        }
    }
}

/*
 * Wraps the class-course REST endpoints behind IClassCourseService. Every call posts to a path
 * under api/ClassCourse through the injected IRestServiceClient, sending the IDs as an anonymous
 * object along with ConnectionMissingAction.ConnectionMessage. The two lesson calls return the
 * ExchangeResult directly. The two pupil queries instead hand a cache key, a delegate wrapping a
 * private fetcher, and the caller's callback to CacheManager.Instance, so their data reaches the
 * caller through that callback rather than through the returned Task.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService
{
    public interface IClassCourseService
    {
        Task<ExchangeResult<bool>> CompleteClassCourseLesson(int lessonID);

        Task<ExchangeResult<bool>> GetClassCourseLessonStatus(int lessonID);

        Task GetPupilClassCourseList(int pupilID, Action<PupilClassCourseListData> resultMethod);

        Task GetPupilClassCourse(int pupilID, int classCourseID, Action<PupilClassCourseData> resultMethod);
    }

    public class ClassCourseService : IClassCourseService
    {
        /// <summary>
        /// The injected client that all four endpoint calls share; it is set once in the
        /// constructor.
        /// </summary>
        readonly IRestServiceClient _ExchangeService;

        /// <summary>
        /// Prefix joined to each action name, e.g. "api/ClassCourse" +
        /// "/CompleteClassCourseLesson".
        /// </summary>
        private string GetBaseResource()
        {
            return $"api/ClassCourse";
        }

        public ClassCourseService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<ExchangeResult<bool>> CompleteClassCourseLesson(int lessonID)
        {
            return await _ExchangeService.PostAsParams<bool>(GetBaseResource() + $"/CompleteClassCourseLesson", new { lessonID }, ConnectionMissingAction.ConnectionMessage);
        }

        public async Task<ExchangeResult<bool>> GetClassCourseLessonStatus(int lessonID)
        {
            return await _ExchangeService.PostAsParams<bool>(GetBaseResource() + $"/GetClassCourseLessonStatus", new { lessonID }, ConnectionMissingAction.ConnectionMessage);
        }

        public async Task GetPupilClassCourseList(int pupilID, Action<PupilClassCourseListData> resultMethod)
        {
            // The key includes the pupil ID, so each pupil's list gets its own cache entry, e.g.
            // pupil 7 gives "ClassCourseService|GetPupilClassCourseList|7".
            await CacheManager.Instance.GetCacheThenServiceValue<PupilClassCourseListData>("ClassCourseService|GetPupilClassCourseList|" + pupilID.ToString(), async () =>
           {
               return await GetPupilClassCourseListAsync(pupilID);
           }, resultMethod);
        }

        public async Task GetPupilClassCourse(int pupilID, int classCourseID, Action<PupilClassCourseData> resultMethod)
        {
            // The key joins both IDs with "|", e.g. pupil 7 and course 3 give
            // "ClassCourseService|GetPupilClassCourse|7|3". The delegate runs the fetch only when
            // the cache manager invokes it.
            await CacheManager.Instance.GetCacheThenServiceValue<PupilClassCourseData>("ClassCourseService|GetPupilClassCourse|" + pupilID.ToString() + "|" + classCourseID.ToString(), async () =>
           {
               return await GetPupilClassCourseAsync(pupilID, classCourseID);
           }, resultMethod);
        }

        private async Task<ExchangeResult<PupilClassCourseListData>> GetPupilClassCourseListAsync(int pupilID)
        {
            return await _ExchangeService.PostAsParams<PupilClassCourseListData>(GetBaseResource() + $"/GetPupilClassCourseList", new { pupilID }, ConnectionMissingAction.ConnectionMessage);
        }

        private async Task<ExchangeResult<PupilClassCourseData>> GetPupilClassCourseAsync(int pupilID, int classCourseID)
        {
            // Both IDs go in one anonymous object, so its property names pupilID and classCourseID
            // are what PostAsParams receives as parameters.
            return await _ExchangeService.PostAsParams<PupilClassCourseData>(GetBaseResource() + $"/GetPupilClassCourse", new { pupilID, classCourseID }, ConnectionMissingAction.ConnectionMessage);
        }
    }
}

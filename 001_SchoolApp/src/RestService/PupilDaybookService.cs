/*
 * Fetches pupil daybook, homework, test and teacher rating data from the "api/PupilDaybook"
 * endpoints. Each read goes through CacheManager's GetCacheThenServiceValue with a key built from
 * the request arguments, and results are handed to a caller callback. The private methods perform
 * the actual requests, mixing PostAsParams, a Post with a typed body, and Get. SaveTeacherRating
 * posts directly and touches no cache.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System.Globalization;

namespace SchoolApp.RestService
{
    public class PupilDaybookService : IPupilDaybookService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/PupilDaybook";
        }

        public PupilDaybookService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task GetPupilDaybook(int pupilID, DateTime date, Action<PupilDaybookData> resultMethod)
        {
            var start = date.StartOfWeek(DayOfWeek.Monday);
            // The key uses the week start returned by StartOfWeek with Monday instead of the given
            // date. Dates that map to the same start therefore share one cached entry, while the
            // request itself still sends the exact date.
            await CacheManager.Instance.GetCacheThenServiceValue($"PupilDaybookService|GetPupilDaybook|{pupilID}|{start.ToFormattedString()}", async () => await GetPupilDaybookAsync(pupilID, date), resultMethod);
        }

        public async Task GetPupilLessonTask(int pupilID, Action<PupilLessonTaskData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue($"PupilDaybookService|GetPupilLessonTask|{pupilID}", async () => await GetPupilLessonTaskAsync(pupilID), resultMethod);
        }

        public async Task GetPupilTest(int pupilID, Action<PupilTestData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue($"PupilDaybookService|GetPupilTest|{pupilID}", async () => await GetPupilTestAsync(pupilID), resultMethod);
        }

        public async Task GetTeacherTest(Action<TeacherTestData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue($"PupilDaybookService|GetTeacherTest|", async () => await GetTeacherTestAsync(), resultMethod);
        }

        public async Task GetTeacherRating(int lessonID, RatingType ratingType, Action<TeacherRatingData> resultMethod)
        {
            // ratingType is interpolated into the key, so each pair of lesson and rating type is
            // cached separately.
            await CacheManager.Instance.GetCacheThenServiceValue($"PupilDaybookService|GetTeacherRating|{lessonID}|{ratingType}", async () => await GetTeacherRatingAsync(lessonID, ratingType), resultMethod);
        }

        public async Task<ExchangeResult<bool>> SaveTeacherRating(TeacherRatingSaveData model)
        {
            // Unlike the poll saves, no cached rating data is updated after a successful save, and
            // no missing-connection action is passed.
            return await _ExchangeService.Post<bool>($"{GetBaseResource()}/SaveTeacherRating", model);
        }

        private async Task<ExchangeResult<PupilDaybookData>> GetPupilDaybookAsync(int pupilID, DateTime date)
        {
            // The invariant culture keeps the slashes literal and the month-day-year order fixed,
            // whatever the device culture is.
            return await _ExchangeService.PostAsParams<PupilDaybookData>($"{GetBaseResource()}/GetPupilDaybook", new { pupilID, date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) });
        }

        private async Task<ExchangeResult<PupilLessonTaskData>> GetPupilLessonTaskAsync(int pupilID)
        {
            // This request sends a PupilLessonRequest object as the body rather than anonymous
            // parameters.
            PupilLessonRequest request = new PupilLessonRequest()
            {
                PupilID = pupilID
            };
            return await _ExchangeService.Post<PupilLessonTaskData>($"{GetBaseResource()}/GetPupilLessonTask", request);
        }

        private async Task<ExchangeResult<PupilTestData>> GetPupilTestAsync(int pupilID)
        {
            return await _ExchangeService.PostAsParams<PupilTestData>($"{GetBaseResource()}/GetPupilTest", new { pupilID });
        }

        private async Task<ExchangeResult<TeacherTestData>> GetTeacherTestAsync()
        {
            return await _ExchangeService.PostAsParams<TeacherTestData>($"{GetBaseResource()}/GetTeacherTest", new { });
        }

        private async Task<ExchangeResult<TeacherRatingData>> GetTeacherRatingAsync(int lessonID, RatingType ratingType)
        {
            // Uses Get rather than a post, passing lessonID and ratingType in the parameter
            // object.
            return await _ExchangeService.Get<TeacherRatingData>($"{GetBaseResource()}/GetTeacherRating", new { lessonID, ratingType });
        }
    }
}

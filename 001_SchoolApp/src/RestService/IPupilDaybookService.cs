/*
 * Pupil daybook calls: a pupil's daybook for a date, lesson tasks and tests, plus teacher tests
 * and ratings, all arrive through callbacks, except saving a rating, which returns a bool
 * ExchangeResult.
 */
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IPupilDaybookService
    {
        Task GetPupilDaybook(int pupilID, DateTime date, Action<PupilDaybookData> resultMethod);
        Task GetPupilLessonTask(int pupilID, Action<PupilLessonTaskData> resultMethod);
        Task GetPupilTest(int pupilID, Action<PupilTestData> resultMethod);

        Task GetTeacherTest(Action<TeacherTestData> resultMethod);

        Task GetTeacherRating(int lessonID, RatingType ratingType, Action<TeacherRatingData> resultMethod);
        Task<Base.RestService.ExchangeResult<bool>> SaveTeacherRating(TeacherRatingSaveData model);
    }
}

/*
 * Delivers a pupil's class courses through callbacks, and completes a course lesson or reads its
 * status as a bool ExchangeResult, each by lesson ID.
 */
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IClassCourseService
    {
        Task GetPupilClassCourseList(int pupilID, Action<PupilClassCourseListData> resultMethod);
        Task GetPupilClassCourse(int pupilID, int classCourseID, Action<PupilClassCourseData> resultMethod);
        Task<Base.RestService.ExchangeResult<bool>> CompleteClassCourseLesson(int lessonID);
        Task<Base.RestService.ExchangeResult<bool>> GetClassCourseLessonStatus(int lessonID);
    }
}

/*
 * Declares timetable reads for a class, pupil or teacher on a date, and a read of a teacher's
 * homework. Each of these reads passes its data to the callback instead of returning it. Only
 * SaveTeacherHomework returns an ExchangeResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface ITimetableService
    {
        Task GetClassTimetable(int classID, DateTime date, Action<List<TimetableModel>> resultMethod);

        Task GetPupilTimetable(int pupilID, DateTime date, Action<List<TimetableModel>> resultMethod);

        Task GetTeacherTimetable(int teacherID, DateTime date, Action<List<TimetableModel>> resultMethod);

        Task GetTeacherHomeworks(int teacherID, Action<TeacherHomeworkModel> resultMethod);

        Task<ExchangeResult<bool>> SaveTeacherHomework(TeacherHomeworkLessonSaveModel model);
    }
}

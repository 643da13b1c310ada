/*
 * Three lookups with the same shape. Each takes an id for a class, a pupil or a teacher, plus a
 * date, and returns a list of TimetableModel.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface ITimetableService
    {
        Task<ExchangeResult<List<TimetableModel>>> GetClassTimetable(int classID, System.DateTime date);

        Task<ExchangeResult<List<TimetableModel>>> GetPupilTimetable(int pupilID, System.DateTime date);

        Task<ExchangeResult<List<TimetableModel>>> GetTeacherTimetable(int teacherID, System.DateTime date);
    }
}

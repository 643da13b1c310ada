/*
 * Declares teacher lookups: all teachers, the teachers of one pupil, and the user's profile.
 */
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface ITeacherService
    {
        Task<List<TeacherModel>> GetAll();

        Task<List<PupilTeacherModel>> GetTeacherList(int pupilID);

        Task<TeacherProfileModel> GetProfileByUser();
    }
}

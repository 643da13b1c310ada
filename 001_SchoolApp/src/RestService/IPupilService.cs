/*
 * Declares pupil queries: all pupils for an optional class ID, pupil photos, user-scoped class
 * pupil lists, and the pupils available for a workshop. Only the workshop query returns an
 * ExchangeResult.
 */
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface IPupilService
    {
        Task<List<PupilModel>> GetAll(int? classId);

        Task<List<PersonPhotoModel>> GetPupilPhoto();

        Task<List<ClassPupilModel>> GetAllByUser(bool includeAllPupil, ClassPupilGetType type, bool fetchFromServer = false);

        Task<List<ClassPupilListModel>> GetAllListByUser(bool includeAllPupil, ClassPupilGetType type);

        Task<SchoolApp.Base.RestService.ExchangeResult<WorkshopAvailablePupilModel>> GetWorkshopAvailablePupils(int pupilId);
    }
}

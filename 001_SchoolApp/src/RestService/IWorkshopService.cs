/*
 * Declares workshop calls: the workshop list, a pupil's selectable workshops, a class's workshops
 * between two dates, and saving selections. The select and class reads use callbacks.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface IWorkshopService
    {
        Task<List<WorkshopListModel>> GetWorkshopList();

        Task GetWorkshopSelectList(int pupilID, Action<WorkshopSelectData> resultMethod);

        Task GetWorkshopClasses(int classID, DateTime startDate, DateTime endDate, Action<WorkshopClassData> resultMethod);

        Task<ExchangeResult<bool>> SaveWorkshopSelectList(WorkshopSelectSaveData saveData);
    }
}

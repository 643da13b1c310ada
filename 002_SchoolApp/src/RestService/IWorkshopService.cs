/*
 * Workshop contract: the list of workshops, the timetable entries for one workshop id, and one
 * pupil's timetable entries as WorkshopTimetablePupilModel.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IWorkshopService
    {
        Task<ExchangeResult<List<WorkshopListModel>>> GetWorkshopList();


        Task<ExchangeResult<List<WorkshopTimetableModel>>> GetWorkshopTimetableList(int workshopID);

        Task<ExchangeResult<List<WorkshopTimetablePupilModel>>> GetWorkshopTimetableListByPupil(int pupilID);
    }
}

/*
 * Declares fetching the workshop timetable for one date as TimetableModel entries.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface IWorkshopTimetableService
    {
        Task<List<TimetableModel>> GetWorkshopTimetable(DateTime date);
    }
}

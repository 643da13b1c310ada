/*
 * One call returns the workshop timetable for a date as TimetableModel, the same type
 * ITimetableService returns.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IWorkshopTimetableService
    {
        Task<ExchangeResult<List<TimetableModel>>> GetWorkshopTimetable(System.DateTime date);
    }
}

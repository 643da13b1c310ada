/*
 * Timetable item contract. Edit data is loaded by timetable id and TimetableType, while the view
 * also needs a pupil id. SaveTimetableItem reports success as a bool.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface ITimetableItemService
    {
        Task<ExchangeResult<TimetableItemEditModel>> EditTimetableItem(int timetableID, TimetableType type);

        Task<ExchangeResult<TimetableItemViewModel>> GetTimetableItem(int timetableID, int pupilID, TimetableType type);

        Task<ExchangeResult<bool>> SaveTimetableItem(TimetableItemModel model);
    }
}

/*
 * Declares reading, editing and saving one timetable item, saving its homework, and adding a pupil
 * to a workshop. Only GetTimetableItem passes its data to a callback.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface ITimetableItemService
    {
        Task GetTimetableItem(int timetableID, int pupilID, TimetableType type, Action<TimetableItemViewModel> resultMethod);

        Task<ExchangeResult<TimetableItemEditModel>> EditTimetableItem(int timetableID, TimetableType type);

        Task<ExchangeResult<bool>> SaveTimetableItem(TimetableItemModel model);

        /// <summary>
        /// isLastHomework travels with the homework and timetable ID, and the workshop variant
        /// below takes the same three arguments.
        /// </summary>
        Task<ExchangeResult<bool>> SaveTimetableHomework(TimetableHomeworkModel model, int timetableID, bool isLastHomework);

        Task<ExchangeResult<bool>> SaveWorkshopTimetableHomework(TimetableHomeworkModel model, int timetableID, bool isLastHomework);

        Task<ExchangeResult<bool>> SaveTimetableCourseHomework(TimetableHomeworkModel model);

        Task<ExchangeResult<bool>> AddPupilToWorkshop(AddPupilToWorkshopModel model);
    }
}

/*
 * Holds the data passed to the edit page: a timetable item, its start and end times, and a
 * callback that receives the saved TimetableItemModel.
 */
using SchoolApp.Models;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.Lessons
{
    public class TimetableItemEditInitData
    {
        public Action<TimetableItemModel> OnSuccessfulSave { get; set; }

        public TimetableItem TimetableItem { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }
    }
}

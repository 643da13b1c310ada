/*
 * Orderings for lesson tasks: all, today or deadline day, each ascending or descending. The
 * implicit values run from 0 to 5.
 */
namespace SchoolApp.ViewModels.PupilDaybook
{
    /// <summary>
    /// Варианты сортировки задач урока
    /// </summary>
    public enum LessonTaskOrder
    {
        LessonTaskAllAsc,

        LessonTaskAllDesc,

        LessonTaskTodayAsc,

        LessonTaskTodayDesc,

        LessonTaskDeadlineDayAsc,

        LessonTaskDeadlineDayDesc
    }
}

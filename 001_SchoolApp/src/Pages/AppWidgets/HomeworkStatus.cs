/*
 * Homework states: not answered, not reviewed, and reviewed.
 */
namespace SchoolApp.Pages.AppWidgets
{
    public enum HomeworkStatus
    {
        NotAnswered,
        NotReviewed,
        Reviewed
    }
}

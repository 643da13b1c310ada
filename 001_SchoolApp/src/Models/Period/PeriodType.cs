/*
 * Period lengths to choose from: semester, month or week.
 */
namespace SchoolApp.Models.Period
{
    public enum PeriodType
    {
        Semester, Month, Week
    }
}

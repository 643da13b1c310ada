/*
 * Names three period lengths, numbered 0 to 2 by default.
 */
namespace SchoolApp.ViewModels.PupilPoint
{
    public enum PeriodType
    {
        Semester,
        Month,
        Week
    }
}

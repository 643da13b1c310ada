/*
 * Names non-empty checks and start or end checks for time and date periods.
 */
namespace SchoolApp.Base.ViewModels
{
    public enum ValidationType
    {
        NotEmpty,
        NotEmptyEntity,
        TimePeriodStart,
        TimePeriodEnd,
        DatePeriodStart,
        DatePeriodEnd
    }
}

/*
 * Six validation kinds; NotEmpty is first and so is the default value.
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

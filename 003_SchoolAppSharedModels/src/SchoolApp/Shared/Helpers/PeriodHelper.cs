/*
 * Declares the PeriodHelper class, which has no members.
 */
namespace SchoolApp.Shared.Helpers
{
    public class PeriodHelper
    {
    }
}

/*
 * Plain data holder whose text properties start as empty strings, so unset ones read "" rather
 * than null.
 */
namespace SchoolApp.Models;

/// <summary>One period of a class's week (ViewModels/Student/TimeTableViewModel).</summary>
public class TimeTableSlot
{
    public string WeekDay { get; set; } = string.Empty;
    /// <summary>
    /// Nothing here keeps this number in step with the WeekDay text.
    /// </summary>
    public int WeekDayId { get; set; }
    public int PeriodNo { get; set; }
    public string Subject { get; set; } = string.Empty;
    public string Teacher { get; set; } = string.Empty;
}

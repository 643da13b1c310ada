namespace SchoolApp.Base.Controls.CalendarView;

/// <summary>
/// Carries the date a calendar selection changed to.
/// </summary>
public class DateEventArgs : EventArgs
{
    public DateEventArgs(DateTime date)
    {
        Date = date;
    }

    public DateTime Date { get; }
}

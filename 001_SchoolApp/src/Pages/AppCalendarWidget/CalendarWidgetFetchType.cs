namespace SchoolApp.Pages.AppCalendarWidget
{
    /// <summary>
    /// Which data source a calendar widget is filled from.
    /// </summary>
    public enum CalendarWidgetFetchType
    {
        Timetable,
        Daybook,
        Calendar
    }
}

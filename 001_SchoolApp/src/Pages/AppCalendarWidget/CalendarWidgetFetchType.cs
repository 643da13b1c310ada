namespace SchoolApp.Pages.AppCalendarWidget
{
    /// <summary>
    /// Which data source a calendar widget is filled from.
    /// </summary>
    public enum CalendarWidgetFetchType
    {
        Timetable,
        Daybook,
        Calendar,

        // The name the workshops widget uses for Timetable, the fetch type it registers.
        TimetableItems = Timetable
    }
}

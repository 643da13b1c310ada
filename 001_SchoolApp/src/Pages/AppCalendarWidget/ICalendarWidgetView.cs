/*
 * Lets a calendar widget view receive data for a fetch type, filter and date, and answer with a
 * bool.
 */
using SchoolApp.Shared.Models.App.Page;
using System;

namespace SchoolApp.Pages.AppCalendarWidget
{
    public interface ICalendarWidgetView
    {
        bool WidgetDataUpdated(CalendarWidgetFetchType type, CalendarWidgetData widgetData, Synchronization.SelectedFilter filter, DateTime date);
    }
}

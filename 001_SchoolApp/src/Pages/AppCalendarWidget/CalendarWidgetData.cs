/*
 * Holds the per-day lists a calendar widget shows: timetable entries, daybook lessons and calendar
 * entries, each replaced by CalendarWidgetViewModel.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using SchoolApp.Models;
using System.Collections.Generic;
using CalendarModel = SchoolApp.Shared.Models.CalendarModel;

namespace SchoolApp.Pages.AppCalendarWidget;

public class CalendarWidgetData : BasePageModel
{
    public List<Timetable> TimetableItems { get; set; }
    public List<DaybookLessonModel> DaybookItems { get; set; }
    public List<CalendarModel> CalendarItems { get; set; }
}

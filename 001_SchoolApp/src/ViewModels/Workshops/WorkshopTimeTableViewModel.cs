/*
 * Shows the workshop timetable for the selected date through the shared timetable base view model.
 * When the view appears, it picks a date: a pending popup date if there is one, otherwise the
 * first date. It then loads that date. filterTimetableList turns service results into Timetable
 * items, refreshes the day list and records the Monday-based week that was loaded.
 */
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Base.Helpers;
using SchoolApp.Synchronization;
using SchoolApp.Resx;
using SchoolApp.ViewModels.Lessons;

namespace SchoolApp.ViewModels.Workshops;

public class WorkshopTimeTableViewModel : BaseTimeTableViewModel
{
    /// <summary>
    /// No filter types are requested for this page.
    /// </summary>
    protected override List<FilterType> FetchTypes => new List<FilterType>();

    protected override async Task onPupilChanged(bool initial)
    {
        await filterTimetableList(initial);
    }

    public override async void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);
        using (new BusyHelper(this, ResourceStrings.View_Loading))
        {
            // A date left by a popup is used once and then cleared, so later appearances fall back
            // to GetFirstDate.
            if (!popupSelectedDate.HasValue)
            {
                SelectedDate = GetFirstDate();
            }
            else
            {
                SelectedDate = popupSelectedDate.Value;
                popupSelectedDate = null;
            }

            await filterTimetableList(initial: true);
        }
    }

    protected override async Task filterTimetableList(bool initial = false)
    {
        var timetables = await ServiceHelper.GetService<IWorkshopTimetableService>().GetWorkshopTimetable(SelectedDate);

        if (timetables != null)
        {
            // Entries are sorted by start time, with hidden ones first at equal times because
            // false sorts before true. An empty Place stays empty on Android and becomes a single
            // space on other platforms.
            NotFilteredItems = timetables
                .OrderBy(x => x.StartTime)
                .ThenBy(x => !x.IsHidden)
                .Select(x => new Timetable
                {
                    Id = x.ID,
                    Name = x.Name,
                    Date = x.Date,
                    Place = !string.IsNullOrEmpty(x.Place) ? x.Place : Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android ? x.Place : " ",
                    EndTime = x.EndTime,
                    StartTime = x.StartTime,
                    ClassId = x.ClassID,
                    TimetableType = x.TimetableType,
                    IsHidden = x.IsHidden,
                })
                .ToList();
            changeSelectedDayTimetableList(true);

            // Records the Monday-to-Sunday week containing SelectedDate as the last one loaded.
            LastFilteredWeek = new Tuple<DateTime, DateTime>(
                    DatetimeHelper.StartOfWeek(SelectedDate, DayOfWeek.Monday),
                    DatetimeHelper.EndOfWeek(SelectedDate, DayOfWeek.Monday));
        }
        else if (!initial)
        {
            // A null result on a non-initial load clears the old entries and still records the
            // week. On the initial load, state is left untouched.
            NotFilteredItems?.Clear();
            changeSelectedDayTimetableList(true);
            LastFilteredWeek = new Tuple<DateTime, DateTime>(
                   DatetimeHelper.StartOfWeek(SelectedDate, DayOfWeek.Monday),
                   DatetimeHelper.EndOfWeek(SelectedDate, DayOfWeek.Monday));
        }
    }
}

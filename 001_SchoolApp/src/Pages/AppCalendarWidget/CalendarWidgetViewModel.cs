/*
 * Loads and filters the data for a calendar widget that can show a timetable, a pupil daybook and
 * calendar entries for one selected day. Callers register the kinds they want with
 * RegisterCalendarFetchType. Every fetch and refresh step checks that list, so unregistered kinds
 * are never loaded or published. filterTimetableList and onPupilChanged fetch whole data sets
 * through services into the NotFilteredItems, _PupilDaybookData and _CalendarData caches. The
 * Refresh methods then cut those caches down to SelectedDate, store the result in
 * CalendarWidgetData and raise WidgetDataUpdated with the kind that changed. Tapping a timetable
 * entry opens an edit or view page and remembers its date in popupSelectedDate for onPupilFetched.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Services;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Lessons;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Lessons;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DayOfWeek = System.DayOfWeek;
using FetchType = SchoolApp.Synchronization.FilterType;
using TimeSpan = System.TimeSpan;
using DateTime = System.DateTime;
using CalendarData = SchoolApp.Shared.Models.CalendarData;
using CalendarModel = SchoolApp.Shared.Models.CalendarModel;
using TimetableItemViewModel = SchoolApp.ViewModels.Lessons.TimetableItemViewModel;

namespace SchoolApp.Pages.AppCalendarWidget;

public class CalendarWidgetViewModel : BaseTimeTableViewModel
{
    public FetchType FetchType { get; set; }
    /// <summary>
    /// False only when the session's app configuration turns timetable background images off; it
    /// defaults to true when any link of that configuration chain is missing.
    /// </summary>
    private bool _ShowBackgroundImages;
    /// <summary>
    /// Height given to entries that get a background image; it is computed once in the constructor.
    /// </summary>
    private double _BackgroundImageHeight;
    /// <summary>
    /// Called by onPupilFetched with the date it has just chosen as SelectedDate.
    /// </summary>
    public Action<DateTime>? OnSetDate;

    /// <summary>
    /// Kinds of data this widget loads and publishes. While it is empty, nothing is fetched or
    /// refreshed.
    /// </summary>
    private List<CalendarWidgetFetchType> _CalendarFetchTypes = new();
    /// <summary>
    /// Wraps the single FetchType in a new one-element list on every read.
    /// </summary>
    protected override List<FetchType> FetchTypes => new () { FetchType };
    private Timetable _SelectedItem;
    /// <summary>
    /// Acts as a one-shot tap: a non-null value starts SelectTimetable, and the setter then resets
    /// itself to null. That raises PropertyChanged a second time and clears the selection, so
    /// selecting the same entry again triggers again.
    /// </summary>
    public Timetable SelectedItem
    {
        get => _SelectedItem;
        set
        {
            _SelectedItem = value;
            RaisePropertyChanged(nameof(SelectedItem));
            if (SelectedItem != null)
            {
                SelectedItemChanged(SelectedItem);
                // The nested set runs this setter with null, which skips this block, so the
                // recursion stops after one level.
                SelectedItem = null;
            }
        }
    }
    private CalendarWidgetData _CalendarWidgetData;
    public CalendarWidgetData CalendarWidgetData
    {
        get => _CalendarWidgetData;
        set
        {
            _CalendarWidgetData = value;
            RaisePropertyChanged(nameof(CalendarWidgetData));
        }
    }

    public CalendarWidgetViewModel()
    {
        CalendarWidgetData = new CalendarWidgetData();
        _ShowBackgroundImages = ServiceHelper.GetService<ISession>()?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.TimetableShowBackgroundImages ?? true;
        const string boldFontFamily = "BoldFontFamily";
        const string regularFontFamily = "RegularFontFamily";
        // The background height is the measured height of a bold size-16 "16:00" plus a regular
        // size-12 "60" plus 32; for example, heights of 19 and 14 give 65.
        var name = ServiceHelper.GetService<ITextMeterService>().MeasureTextSize("16:00",
            App.ScreenWidth, 16, boldFontFamily).Height;
        var durationHeight = ServiceHelper.GetService<ITextMeterService>().MeasureTextSize("60",
            App.ScreenWidth, 12, regularFontFamily).Height;
        _BackgroundImageHeight = name + durationHeight + 32;
    }

    public void RegisterCalendarFetchType(CalendarWidgetFetchType type)
    {
        // Duplicates are ignored, so registering a kind twice has the same effect as registering
        // it once.
        if (!_CalendarFetchTypes.Contains(type))
        {
            _CalendarFetchTypes.Add(type);
        }
    }


    /// <summary>
    /// Prefers a date left in popupSelectedDate by SelectTimetable over GetFirstDate, and clears it
    /// so it is used only once. It then reports the date through OnSetDate and recomputes
    /// HasViewRight from the ViewPupilScheduleList right.
    /// </summary>
    protected override Task onPupilFetched()
    {
        if (!popupSelectedDate.HasValue)
        {
            SelectedDate = GetFirstDate();
        }
        else
        {
            SelectedDate = popupSelectedDate.Value;
            popupSelectedDate = null;
        }
        OnSetDate?.Invoke(SelectedDate);
        HasViewRight = HasRight(Right.ViewPupilScheduleList);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Reloads timetable and daybook first. Then it loads calendar entries for pupil or teacher
    /// filters, but only when Calendar is registered and a filter exists; a Class filter leaves
    /// _CalendarData as it was.
    /// </summary>
    protected override async Task onPupilChanged(bool initial)
    {
        await filterTimetableList(initial);
        if (_CalendarFetchTypes != null && _CalendarFetchTypes.Contains(CalendarWidgetFetchType.Calendar) && SelectedFilter != null)
        {
            switch (SelectedFilter.SelectedType)
            {
                // Pupils that require payment get no calendar fetch. On a non-initial change the
                // cache is dropped so the previous pupil's entries are not kept, while the initial
                // call publishes nothing.
                case FetchType.Pupil when RequirePayment:
                {
                    if (!initial)
                    {
                        _CalendarData = null;
                        RefreshCalendar();
                    }
                    break;
                }
                case FetchType.Pupil:
                    await ServiceHelper.GetService<ICalendarService>().GetPupilCalendarList((SelectedFilter.SelectedID), calendarList =>
                    {
                        _CalendarData = calendarList;
                        RefreshCalendar();
                    });
                    break;
                case FetchType.Teacher:
                    // The teacher case uses the person calendar call, which takes no ID from the
                    // filter.
                    await ServiceHelper.GetService<ICalendarService>().GetPersonCalendarList(calendarList =>
                    {
                        _CalendarData = calendarList;
                        RefreshCalendar();
                    });
                    break;
            }
        }
    }

    /// <summary>
    /// Being async void, it returns to the SelectedItem setter when SelectTimetable first yields,
    /// and the setter then resets the selection while navigation continues.
    /// </summary>
    async void SelectedItemChanged(Timetable item)
    {
        await SelectTimetable(item);
    }

    /// <summary>
    /// Teachers with the edit right who are viewing a teacher filter get the edit page, but only
    /// after the connection check passes; anyone else with HasViewRight gets the read-only page. In
    /// both branches only Lesson and Event entries open a page, and popupSelectedDate is set to the
    /// entry's date before pushing.
    /// </summary>
    async Task SelectTimetable(Timetable item)
    {
        if (item != null)
        {
            // Holding the edit right with a non-teacher filter falls through to the view branch
            // below.
            if (HasRight(Right.EditPupilScheduleList) &&
                SelectedFilter.SelectedType == FetchType.Teacher)
            {
                if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, nameof(TimetableItemView)))
                {
                    if (item.TimetableType == SchoolApp.Shared.Models.TimetableType.Lesson)
                    {
                        popupSelectedDate = item.Date;
                        await PushPageModel<TimetableItemEditViewModel, TimetableItemEditPage>(new TimetableItemEditInitData { TimetableItem = new TimetableItem { Id = item.Id, ItemName = item.Name, Type = SchoolApp.Shared.Models.TimetableType.Lesson }, StartTime = item.StartTime, EndTime = item.EndTime });
                    }
                    if (item.TimetableType == SchoolApp.Shared.Models.TimetableType.Event)
                    {
                        popupSelectedDate = item.Date;
                        await PushPageModel<TimetableItemEditViewModel, TimetableItemEditPage>(new TimetableItemEditInitData { TimetableItem = new TimetableItem { Id = item.Id, ItemName = item.Name, Type = SchoolApp.Shared.Models.TimetableType.Event }, StartTime = item.StartTime, EndTime = item.EndTime });
                    }
                }
            }
            else if (HasViewRight)
            {
                // The view page gets the pupil ID only for pupil filters; class and teacher
                // filters pass 0.
                var pupilID = SelectedFilter.SelectedType == FetchType.Pupil ? SelectedFilter.SelectedID : 0;
                if (item.TimetableType == SchoolApp.Shared.Models.TimetableType.Lesson)
                {
                    popupSelectedDate = item.Date;
                    await PushPageModel<TimetableItemViewModel, TimetableItemPage>(new TimetableItemViewModelInitData { TimetableItem = new TimetableItemView { Id = item.Id, ItemName = item.Name, Type = SchoolApp.Shared.Models.TimetableType.Lesson, Day = item.Date, StartTime = item.StartTime, EndTime = item.EndTime }, PupilID = pupilID });
                }
                if (item.TimetableType == SchoolApp.Shared.Models.TimetableType.Event)
                {
                    popupSelectedDate = item.Date;
                    await PushPageModel<TimetableItemViewModel, TimetableItemPage>(new TimetableItemViewModelInitData { TimetableItem = new TimetableItemView { Id = item.Id, ItemName = item.Name, Type = SchoolApp.Shared.Models.TimetableType.Event, Day = item.Date, StartTime = item.StartTime, EndTime = item.EndTime }, PupilID = pupilID });
                }
            }
        }
    }

    public SelectedFilter GetFilter() => SelectedFilter;

    /// <summary>
    /// Fetches the timetable for the selected filter and date, and the daybook, each only if
    /// registered; the service callbacks fill the caches and publish the day's slice.
    /// LastFilteredWeek is updated whenever a filter exists, even if nothing is registered.
    /// </summary>
    protected override async Task filterTimetableList(bool initial)
    {
        if (SelectedFilter != null)
        {
            if (_CalendarFetchTypes.Contains(CalendarWidgetFetchType.Timetable))
            {
                // Cleared before the fetch, so a null response cannot leave the previous filter's
                // entries in place. The null-conditional Clear calls below then do nothing, and
                // RefreshTimetable publishes an empty list.
                NotFilteredItems = null;
                switch (SelectedFilter.SelectedType)
                {
                    case FetchType.Class:
                        await ServiceHelper.GetService<ITimetableService>().GetClassTimetable((SelectedFilter.SelectedID), SelectedDate, timetable =>
                        {
                            if (timetable != null)
                            {
                                RefreshData(timetable);
                            }
                            else
                            {
                                NotFilteredItems?.Clear();
                                RefreshTimetable();
                            }
                        });
                        break;
                    // Pupils that require payment are not fetched. A non-initial change publishes
                    // an empty timetable, while the initial call publishes nothing and leaves
                    // NotFilteredItems null.
                    case FetchType.Pupil when RequirePayment:
                    {
                        if (!initial)
                        {
                            NotFilteredItems?.Clear();
                            RefreshTimetable();
                        }
                        break;
                    }
                    case FetchType.Pupil:
                        await ServiceHelper.GetService<ITimetableService>().GetPupilTimetable((SelectedFilter.SelectedID), SelectedDate, timetable =>
                        {
                            if (timetable != null)
                            {
                                RefreshData(timetable);
                            }
                            else
                            {
                                NotFilteredItems?.Clear();
                                RefreshTimetable();
                            }
                        });
                        break;
                    case FetchType.Teacher:
                        await ServiceHelper.GetService<ITimetableService>().GetTeacherTimetable((SelectedFilter.SelectedID), SelectedDate, timetable =>
                        {
                            if (timetable != null)
                            {
                                RefreshData(timetable);
                            }
                            else
                            {
                                NotFilteredItems?.Clear();
                                RefreshTimetable();
                            }
                        });
                        break;
                }
            }

            if (_CalendarFetchTypes.Contains(CalendarWidgetFetchType.Daybook))
            {
                // Uses SelectedFilter.SelectedID whatever the filter type is.
                await ServiceHelper.GetService<IPupilDaybookService>().GetPupilDaybook(SelectedFilter.SelectedID, SelectedDate, pupilDaybookData =>
                {
                    if (pupilDaybookData != null)
                    {
                        _PupilDaybookData = pupilDaybookData;
                        RefreshDaybook();
                    }
                    else
                    {
                        // On the initial call a null daybook keeps any earlier cache and publishes
                        // nothing; later calls drop the cache and publish an empty list.
                        if (!initial)
                        {
                            _PupilDaybookData = null;
                            RefreshDaybook();
                        }
                    }
                });
            }

            // Bounds of the week containing SelectedDate, with Monday as the first day, taken from
            // the StartOfWeek and EndOfWeek extensions.
            LastFilteredWeek = new Tuple<DateTime, DateTime>(SelectedDate.StartOfWeek(DayOfWeek.Monday), SelectedDate.EndOfWeek(DayOfWeek.Monday));
        }
    }

    /// <summary>
    /// Converts service models to Timetable rows for every date returned, then lets
    /// RefreshTimetable narrow them to the selected day.
    /// </summary>
    private void RefreshData(List<TimetableModel> timetables)
    {
        // Sorting on IsHidden == false puts hidden entries before visible ones when start times
        // are equal, because false orders before true.
        NotFilteredItems = timetables.OrderBy(x => x.StartTime).ThenBy(x => x.IsHidden == false).Select(x =>
        {
            // Duration is the span in minutes followed by ResourceStrings.Min, so 08:00 to 08:45
            // gives 45. A missing IsPresent counts as not present.
            var tt = new Timetable
            {
                Id = x.ID,
                Name = x.Name,
                Date = x.Date,
                Place = x.Place,
                EndTime = x.EndTime,
                StartTime = x.StartTime,
                ClassId = x.ClassID,
                TimetableType = x.TimetableType,
                IsHidden = x.IsHidden,
                IsCamp = x.IsCamp,
                Teacher = x.Teacher,
                Duration = $"{(x.EndTime - x.StartTime).TotalMinutes} {ResourceStrings.Min}",
                HasFiles = x.HasPhoto,
                HasVideoConference = x.HasVideoConference,
                HasHomework = x.HasHomework,
                HasPresence = x.IsPresent ?? false,
            };
            if (_ShowBackgroundImages)
            {
                // Only activities, meals and individual entries get a background. When several
                // apply, Meal wins over Activity, which wins over individual.
                if (x.TimetableType == SchoolApp.Shared.Models.TimetableType.Activity || x.TimetableType == SchoolApp.Shared.Models.TimetableType.Meal || x.IsIndividual == true)
                {
                    tt.ShowBackground = true;
                    if (x.TimetableType == SchoolApp.Shared.Models.TimetableType.Meal)
                    {
                        tt.BackgroundImageSource = "Meal.png";
                    }
                    else if (x.TimetableType == SchoolApp.Shared.Models.TimetableType.Activity)
                    {
                        tt.BackgroundImageSource = "activity.png";
                    }
                    else if (x.IsIndividual == true)
                    {
                        tt.BackgroundImageSource = "Teacher.png";
                    }
                    tt.BackgroundImageHeight = _BackgroundImageHeight;
                }
            }
            // Icons are added in a fixed order: notes, photo, mark, presence.
            tt.Icons = new List<TimetableIcon>();
            if (x.HasNotes)
                tt.Icons.Add(new TimetableIcon { Icon = new FileImageSource { File = "document" } });
            if (x.HasPhoto)
                tt.Icons.Add(new TimetableIcon { Icon = new FileImageSource { File = "image_file" } });
            // The mark is formatted with the invariant culture, so 2.5 shows as "2.5" whatever the
            // device locale.
            if (x.Mark != null)
                tt.Icons.Add(new TimetableIcon { Icon = new FileImageSource { File = "file" }, Text = x.Mark.Value.ToString(CultureInfo.InvariantCulture) });
            // Only a true presence adds the check icon; false and null add none.
            if (x.IsPresent != null)
            {
                if (x.IsPresent.Value == true)
                    tt.Icons.Add(new TimetableIcon { Icon = new FileImageSource { File = "check_file" } });
            }
            return tt;
        }).ToList();
        RefreshTimetable();
    }

    /// <summary>
    /// Switching days only re-slices the cached data for the new SelectedDate. Nothing is fetched
    /// here, and newWeek is not used.
    /// </summary>
    protected override void changeSelectedDayTimetableList(bool newWeek)
    {
        RefreshTimetable();
        RefreshDaybook();
        RefreshCalendar();
    }

    /// <summary>
    /// An absent cache publishes an empty list rather than null. CalendarWidgetData's lists are
    /// plain auto-properties that raise nothing, so WidgetDataUpdated is how listeners learn of the
    /// change.
    /// </summary>
    private void RefreshTimetable()
    {
        if (_CalendarFetchTypes.Contains(CalendarWidgetFetchType.Timetable))
        {
            // After the date filter every row has the same date, so the ordering is in effect by
            // StartTime.
            var finalList = NotFilteredItems?.Where(x => x.Date.Date == SelectedDate.Date).OrderBy(x => x.Date.Date).ThenBy(x=>x.StartTime).ToList() ?? new List<Timetable>();
            CalendarWidgetData.TimetableItems = finalList;
            WidgetDataUpdated?.Invoke(CalendarWidgetFetchType.Timetable);
        }

    }

    private void RefreshDaybook()
    {
        if (_CalendarFetchTypes.Contains(CalendarWidgetFetchType.Daybook))
        {
            var finalList = _PupilDaybookData?.DaybookLessonList?.Where(x => x.Day.Date == SelectedDate.Date).OrderBy(x => x.Day.Date).ThenBy(x=>x.StartTime).ToList() ?? new List<DaybookLessonModel>();
            CalendarWidgetData.DaybookItems = finalList;
            WidgetDataUpdated?.Invoke(CalendarWidgetFetchType.Daybook);
        }

    }

    private void RefreshCalendar()
    {
        if (_CalendarFetchTypes.Contains(CalendarWidgetFetchType.Calendar))
        {
            // Calendar entries get no secondary sort; because OrderBy is stable, entries keep
            // their service order within the day.
            var finalList = _CalendarData?.CalendarList?.Where(x => x.Day.Date == SelectedDate.Date).OrderBy(x => x.Day.Date).ToList() ?? new List<CalendarModel>();
            CalendarWidgetData.CalendarItems = finalList;
            WidgetDataUpdated?.Invoke(CalendarWidgetFetchType.Calendar);
        }
    }

    /// <summary>
    /// Raised after each refresh with the kind whose list in CalendarWidgetData was just replaced.
    /// </summary>
    public Action<CalendarWidgetFetchType> WidgetDataUpdated;
    /// <summary>
    /// Last daybook and calendar data received from the services, kept so day changes can be
    /// re-sliced without fetching again.
    /// </summary>
    private PupilDaybookData _PupilDaybookData;
    private CalendarData _CalendarData;
}

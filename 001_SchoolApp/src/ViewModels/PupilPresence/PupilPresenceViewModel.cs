/*
 * Shows one pupil's attendance as a list of days, limited to a chosen semester, month or week.
 * When the pupil changes, the code fetches presence data through a callback service and builds
 * month and week periods from the school semesters. It picks the month containing today and then
 * filters the day list. The filter popup lists every period group, and a choice there updates the
 * shared period type, ID and date range before the list is filtered again. The period fields and
 * the date range are written by both the fetch path and the popup path.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Services;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.Period;
using SchoolApp.Pages.PupilPoint.Popups;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using PickerModels = SchoolApp.Models.PickerModels;

namespace SchoolApp.ViewModels.PupilPresence;

public class PupilPresenceViewModel : BasePupilPageModel
{
    private ObservableCollection<Models.PupilPresence> _Items;

    /// <summary>
    /// Default column width, used until Init replaces it with a measured value.
    /// </summary>
    private double _DateWidth = 100;
    public ObservableCollection<Models.PupilPresence> Items
    {
        get { return _Items; }
        set
        {
            _Items = value;
            RaisePropertyChanged(nameof(Items));
        }
    }

    protected override List<FilterType> FetchTypes => new List<FilterType>
    {
        FilterType.Pupil
    };

    protected override ClassPupilGetType ClassPupilGetType => ClassPupilGetType.Both;

    /// <summary>
    /// The last fetched data and the periods built from it; the filter popup and FilterList both
    /// read these.
    /// </summary>
    PupilPresenceViewData _PupilPresenceData;
    PeriodData _PeriodData;
    /// <summary>
    /// Together with _PeriodType, identifies the selected period; month and week IDs restart at 0,
    /// so the type is needed to tell them apart.
    /// </summary>
    public int _PeriodID;
    public PeriodType _PeriodType;
    /// <summary>
    /// Inclusive range of days that FilterList keeps.
    /// </summary>
    private DateTime _StartDate;
    private DateTime _EndDate;


    public double DateWidth
    {
        get { return _DateWidth; }
        set
        {
            _DateWidth = value;
            RaisePropertyChanged(nameof(DateWidth));
        }
    }

    public override void Init(object initData)
    {
        // Items starts as an empty collection so the view has something to bind to before any data
        // arrives.
        Items = new ObservableCollection<Models.PupilPresence>();

        base.Init(initData);

        TopMenuCommands = new List<TopMenuCommand> {
            new TopMenuCommand("\uF0B0", new Command(async () => await OnFilterOpen()))
        };

        var fontFamily = "MediumFontFamily";
        var textMeter = ServiceHelper.GetService<ITextMeterService>();
        var dateTextSize = textMeter.MeasureTextSize(ResourceStrings.Date, App.ScreenWidth, 12, fontFamily);
        var textSize = textMeter.MeasureTextSize("99.99", App.ScreenWidth, 14, fontFamily);
        // The column fits the wider of the "Date" header at size 12 and the sample value "99.99"
        // at size 14, plus 20 of padding; for example, widths of 48 and 36 give 68.
        DateWidth = 20 + (dateTextSize.Width > textSize.Width ? dateTextSize.Width : textSize.Width);
    }

    protected async override Task onPupilChanged(bool initial)
    {
        // When payment is required, nothing is fetched; the list is cleared only for a later pupil
        // change, not on first load.
        if (RequirePayment)
        {
            if (!initial)
                Items?.Clear();

            return;
        }

        await fetchAndFilterList(initial);
    }

    private async Task fetchAndFilterList(bool initial)
    {
        var _pupilPresenceService = ServiceHelper.GetService<IPupilPresence2Service>();
        await _pupilPresenceService.GetPupilPresenceView(SelectedFilter.SelectedID, (pupilPresenceData) =>
        {
            // A null result clears the old pupil's rows, except on the first load, where the list
            // is still empty.
            if (pupilPresenceData != null)
            {
                _PupilPresenceData = pupilPresenceData;

                _PeriodData = PopulatePeriodData(_PupilPresenceData?.SchoolPeriodList);

                if (_PeriodData?.Months != null && _PeriodData.Months.Any())
                {
                    // Defaults to the month that contains today, and otherwise to the first month
                    // built.
                    var selectedMonth = _PeriodData.Months.Where(x => x.StartDate <= DateTime.Today && DateTime.Today <= x.EndDate).FirstOrDefault();
                    if (selectedMonth == null)
                    {
                        selectedMonth = _PeriodData.Months.First();
                    }

                    _StartDate = selectedMonth.StartDate;
                    _EndDate = selectedMonth.EndDate;

                    _PeriodID = selectedMonth.PeriodID;
                    _PeriodType = PeriodType.Month;
                }
                else
                {
                    // With no semesters there are no periods, so the range is today and tomorrow,
                    // and the period ID and type keep their old values.
                    _StartDate = DateTime.Today;
                    _EndDate = _StartDate.AddDays(1);
                }

                FilterList();
            }
            else
            {
                if (!initial)
                    Items?.Clear();
            }
        });
    }

    public void FilterList()
    {
        // Does nothing until pupil-type data is loaded, so the current rows stay visible.
        if (SelectedFilter?.SelectedType == FilterType.Pupil && _PupilPresenceData != null)
        {
            var items = new List<Models.PupilPresence>();

            if (_PupilPresenceData.PupilPresenceList != null && _PupilPresenceData.PupilPresenceList.Any())
            {
                // Both bounds are inclusive, and the rows are sorted by day before they are
                // converted.
                var list = _PupilPresenceData.PupilPresenceList.Where(x => _StartDate <= x.Day && x.Day <= _EndDate).ToList();
                foreach (var item in list.OrderBy(x => x.Day))
                {
                    var pupilPointItem = new Models.PupilPresence
                    {
                        Day = item.Day.ToString("dd.MM"),
                        IsPresent = item.IsPresent,
                        IsOnline = item.IsOnline,
                        AbsenceReason = item.AbsenceTypeName,
                        Comment = item.Comment,
                        AttendanceTimes = item.AttendanceTimes != null ? item.AttendanceTimes : new List<string>()
                    };

                    items.Add(pupilPointItem);
                }
            }

            if (Items == null)
            {
                Items = new ObservableCollection<Models.PupilPresence>(items);
            }
            else
            {
                // The existing collection is refilled rather than replaced, so bound views keep
                // the same instance; only the first build goes through the setter.
                Items.Clear();

                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
        }
    }

    private void ApplySelectedResult(PickerModels.ItemModel selectedItem)
    {
        // The ID is stored even if no matching period is found; in that case the old date range
        // stays and the list is refiltered with it.
        _PeriodID = selectedItem.ItemID;

        var selectedPeriod = _PeriodData.GetSchoolPeriod(_PeriodType, _PeriodID);
        if (selectedPeriod != null)
        {
            _StartDate = selectedPeriod.StartDate;
            _EndDate = selectedPeriod.EndDate;
        }

        FilterList();
    }

    async Task OnFilterOpen()
    {
        // Without period data there is nothing to choose from, so the popup does not open.
        if (_PeriodData != null)
        {
            var periodFilterPopupViewModel = new List<PeriodFilterModel>();
            periodFilterPopupViewModel.AddRange(GetFilters(_PeriodData.Semesters, ResourceStrings.Period, ResourceStrings.SchoolPeriods, PeriodType.Semester));
            periodFilterPopupViewModel.AddRange(GetFilters(_PeriodData.Months, ResourceStrings.Month, ResourceStrings.Months, PeriodType.Month));
            periodFilterPopupViewModel.AddRange(GetFilters(_PeriodData.Weeks, ResourceStrings.Week, ResourceStrings.Weeks, PeriodType.Week));
            await PopupPageNavigation.NavigateAsync<PeriodFilterPopupPage>(new PeriodFilterPopupPage(new PeriodFilterViewModel(ResourceStrings.Filter, periodFilterPopupViewModel)));
        }
    }

    private List<PeriodFilterModel> GetFilters(List<SchoolPeriodModel> schoolPeriods, string filterName, string itemsHeader, PeriodType periodType)
    {
        var filters = new List<PeriodFilterModel>();
        var itemModels = schoolPeriods?.Select(x => new PickerModels.ItemModel
        {
            ItemID = x.PeriodID,
            ItemName = x.ToName(),
            FilterType = FilterType.None,
            IsSelected = _PeriodType == periodType && x.PeriodID == _PeriodID
        })?.ToList() ?? new List<PickerModels.ItemModel>();

        var items = itemModels;

        // Empty or null period lists give no group, so the popup shows only the groups that have
        // items.
        if (items.Any())
        {
            var selectedYear = items.FirstOrDefault(x => x.IsSelected == true);


            filters.Add(new PeriodFilterModel
            {
                FilterName = filterName,
                ItemsHeader = itemsHeader,
                Items = items,
                SelectedItem = selectedYear,
                IsSelected = selectedYear != null,
                SelectAction = new Func<PickerModels.ItemModel, Task>((selectedItem) =>
                {
                    // The closure captures this group's type, so picking from any group switches
                    // _PeriodType before the period is looked up.
                    _PeriodType = periodType;
                    ApplySelectedResult(selectedItem);
                    return Task.CompletedTask;
                })
            });
        }
        return filters;
    }

    async Task OnShowPoint(Models.PupilPoint pupilPoint)
    {
        // Details open only when there is history, and never for summed points; the last argument
        // is true only for type points.
        if (pupilPoint.HistoryPupilPoints != null && pupilPoint.HistoryPupilPoints.Any() && pupilPoint.PointItemType != PointItemType.SumPoints)
        {
            await PopupPageNavigation.NavigateAsync<PupilPointDetailsPopupPage>(new PupilPointDetailsPopupPage(new PupilPointDetailsViewModel(pupilPoint.HistoryPupilPoints, pupilPoint.PointTypeName, pupilPoint.PointItemType == PointItemType.TypePoints)));
        }
    }

    private PeriodData PopulatePeriodData(List<SchoolPeriodModel> semesters)
    {
        if (semesters != null && semesters.Any())
        {
            var periodData = new PeriodData
            {
                Semesters = semesters,
                Months = new List<SchoolPeriodModel>(),
                Weeks = new List<SchoolPeriodModel>(),
            };

            // Months and weeks are counted from the earliest semester start to the latest semester
            // end.
            var minDate = semesters.Min(x => x.StartDate);
            var maxDate = semesters.Max(x => x.EndDate);

            var counter = 0;
            // Each month starts on the day of the month of minDate and ends the day before the
            // next step; it is named after its starting month. For example, a start on the 15th
            // gives spans from the 15th to the 14th of the next month.
            for (var date = minDate; date <= maxDate; date = date.AddMonths(1))
            {
                // Periods that begin after today are skipped, except that the first one is always
                // kept, so the list is never empty.
                if (date <= DateTime.Today || !periodData.Months.Any())
                {
                    periodData.Months.Add(new SchoolPeriodModel
                    {
                        PeriodID = counter++,
                        Name = date.ToString("MMMM"),
                        StartDate = date,
                        EndDate = date.AddMonths(1).AddDays(-1)
                    });
                }
            }

            // The counter is reset, so week IDs also run 0, 1, 2 and so on, independent of the
            // month IDs.
            counter = 0;
            // Weeks are 7-day blocks counted from minDate, not aligned to a weekday; each one ends
            // 6 days after it starts.
            for (var date = minDate; date <= maxDate; date = date.AddDays(7))
            {
                if (date <= DateTime.Today || !periodData.Weeks.Any())
                {
                    periodData.Weeks.Add(new SchoolPeriodModel
                    {
                        PeriodID = counter++,
                        Name = $"{date.ToShortDateString()} - {date.AddDays(6).ToShortDateString()}",
                        StartDate = date,
                        EndDate = date.AddDays(6)
                    });
                }
            }

            return periodData;
        }

        // A null result makes the fetch fall back to the today range and stops the filter popup
        // from opening.
        return null;
    }
}

/*
 * Shows the selected pupil's points as rows: one lesson-points row, one row per point type and a
 * final sum row, each limited to a date range. When the pupil changes, fetchAndFilterList asks
 * IPupilPointService for the pupil's data through a callback. It stores the data, builds semester,
 * month and week lists, picks a default semester range and calls FilterList to rebuild Items.
 * Choosing a period in the filter popup sets _PeriodType, _PeriodID and the dates, then filters
 * again. Saving a point in the add or subtract popup fetches everything again. FilterList shows
 * nothing until a fetch has stored _PupilPointData and the range.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Models.Period;
using SchoolApp.Pages.PupilPoint.Popups;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace SchoolApp.ViewModels.PupilPoint;

public class PupilPointListViewModel : BasePupilPageModel
{
    private ObservableCollection<Models.PupilPoint> _Items;
    private List<PupilPointType> _PupilPointTypes;
    private PupilPointData _PupilPointData;
    private PeriodData _PeriodData;
    /// <summary>
    /// _PeriodType and _PeriodID together mark the chosen period. The fetch sets _PeriodID from the
    /// default semester but never sets _PeriodType; only a filter choice does.
    /// </summary>
    public int _PeriodID;
    public PeriodType _PeriodType;
    /// <summary>
    /// Inclusive bounds that FilterList applies to every point's Date.
    /// </summary>
    private DateTime _StartDate;
    private DateTime _EndDate;

    protected override List<FilterType> FetchTypes => new List<FilterType>() { FilterType.Pupil };
    protected override ClassPupilGetType ClassPupilGetType => ClassPupilGetType.SelectedPupil;

    #region Properties

    public ObservableCollection<Models.PupilPoint> Items
    {
        get { return _Items; }
        set
        {
            _Items = value;
            RaisePropertyChanged(nameof(Items));
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Each read of this property builds a new Command; the tapped row arrives as the parameter.
    /// </summary>
    public ICommand ShowPointCommand => new Command<Models.PupilPoint>(async (pupilPoint) =>
    {
        await OnShowPoint(pupilPoint);
    });

    #endregion

    /// <summary>
    /// Items exists before base.Init runs. The add and subtract entries appear only with the
    /// PupilPoints right; the filter entry is always present.
    /// </summary>
    public override void Init(object initData)
    {
        Items = new ObservableCollection<Models.PupilPoint>();
        base.Init(initData);

        var menus = new List<TopMenuCommand>();

        if (HasRight(Right.PupilPoints))
        {
            menus.Add(new TopMenuCommand("\uf067", new Command(OnAddPupilPoint)));
            menus.Add(new TopMenuCommand("\uf068", new Command(OnSubtractPupilPoint)));
        }

        menus.Add(new TopMenuCommand("\uf0b0", new Command(async () => await OnFilterOpen())));

        TopMenuCommands = menus;
    }

    /// <summary>
    /// When payment is required nothing is fetched. A later pupil change clears the old rows so the
    /// previous pupil's points stay hidden, while the first call keeps the empty list from Init.
    /// </summary>
    protected override async Task onPupilChanged(bool initial)
    {
        if (RequirePayment)
        {
            if (!initial)
            {
                Items?.Clear();
            }
        }
        else
        {
            await fetchAndFilterList(initial);
        }
    }

    #region Controller methods

    /// <summary>
    /// Everything happens inside the service callback. Non-null data replaces the cached data,
    /// types, periods and range. Null data clears Items except on the initial load.
    /// </summary>
    private async Task fetchAndFilterList(bool initial)
    {
        await ServiceHelper.GetService<IPupilPointService>().GetPupilPointList(SelectedFilter.SelectedID,
            new Action<PupilPointData>((pupilPointData) =>
            {
                if (pupilPointData != null)
                {
                    _PupilPointData = pupilPointData;
                    // Copies the type definitions (step, min, max) for the add and subtract
                    // popups. This stays null when TypePointList is null.
                    _PupilPointTypes = _PupilPointData.TypePointList?.Select(x =>
                       {
                           return new PupilPointType()
                           {
                               ID = x.ID,
                               Name = x.Name,
                               Step = x.Step,
                               Min = x.Min,
                               Max = x.Max
                           };
                       }).ToList();
                    _PeriodData = PopulatePeriodData(_PupilPointData?.SchoolPeriodList);

                    if (_PeriodData?.Semesters != null && _PeriodData.Semesters.Any())
                    {
                        // Defaults to the first semester whose inclusive range contains today,
                        // otherwise the first listed. For example, with semesters Sep 1–Jan 31 and
                        // Feb 1–Jun 30, a today of Mar 10 picks the second.
                        var period = _PeriodData.Semesters.Where(x => x.StartDate <= DateTime.Today && DateTime.Today <= x.EndDate).FirstOrDefault();
                        if (period == null)
                            period = _PeriodData.Semesters.First();

                        _StartDate = period.StartDate;
                        _EndDate = period.EndDate;
                        _PeriodID = period.PeriodID;
                    }
                    else
                    {
                        // Without semesters the range is today through tomorrow and _PeriodID
                        // keeps its previous value.
                        _StartDate = DateTime.Today;
                        _EndDate = _StartDate.AddDays(1);
                    }


                    FilterList();
                }
                else if (!initial)
                {
                    Items?.Clear();
                }

            }));
    }

    /// <summary>
    /// Rebuilds Items from the cached data and the current range without calling the service, so
    /// period changes cost no request.
    /// </summary>
    public void FilterList()
    {
        if (SelectedFilter?.SelectedType == FilterType.Pupil && _PupilPointData != null)
        {
            var points = new List<Models.PupilPoint>();

            if (_PupilPointData.LessonPupilPointList != null && _PupilPointData.LessonPupilPointList.Any())
            {
                var lessonPupilPoints = _PupilPointData.LessonPupilPointList.Where(x => _StartDate <= x.Date && x.Date <= _EndDate).ToList();

                // The lesson row is added whenever lesson points exist at all, even when none fall
                // in the range; its sum is then 0 and its history empty.
                points.Add(new Models.PupilPoint()
                {
                    Name = ResourceStrings.LessonsPoints,
                    PointItemType = PointItemType.LessonPoints,
                    PointTypeName = ResourceStrings.LessonsPoints,
                    SumPoints = lessonPupilPoints.Any() ? lessonPupilPoints.Sum(x => x.Point) : 0,
                    HistoryPupilPoints = lessonPupilPoints.Select(x => new HistoryPupilPoint()
                    {
                        Date = x.Date,
                        Point = x.Point
                    }).ToList()
                });
            }

            if (_PupilPointData.TypePointList != null && _PupilPointData.TypePointList.Any())
            {
                // Every type gets a row. A type with no points keeps sum 0 and has
                // HistoryPupilPoints left unassigned, so OnShowPoint ignores it.
                foreach (var typePoint in _PupilPointData.TypePointList)
                {
                    var pupilPoint = new Models.PupilPoint()
                    {
                        Name = typePoint.Name,
                        PointTypeName = typePoint.Name,
                        PointItemType = PointItemType.TypePoints
                    };
                    points.Add(pupilPoint);

                    if (typePoint.TypePupilPointList != null && typePoint.TypePupilPointList.Any())
                    {
                        var typePupilPoints = typePoint.TypePupilPointList.Where(x => _StartDate <= x.Date && x.Date <= _EndDate).ToList();

                        pupilPoint.SumPoints = typePupilPoints.Any() ? typePupilPoints.Sum(x => x.Point) : 0;
                        pupilPoint.HistoryPupilPoints = typePupilPoints.Select(x => new HistoryPupilPoint()
                        {
                            Date = x.Date,
                            Comment = x.Comment,
                            Point = x.Point
                        }).ToList();
                    }
                    else
                    {
                        pupilPoint.SumPoints = 0;
                    }
                }
            }

            // The total covers the rows added above. For example, lessons 5, type A 3 and type B
            // -2 give a sum of 6. No sum row is added when there are no rows.
            if (points.Any())
            {
                points.Add(new Models.PupilPoint()
                {
                    Name = ResourceStrings.Sum,
                    PointItemType = PointItemType.SumPoints,
                    SumPoints = points.Sum(x => x.SumPoints)
                });
            }

            // An existing collection is cleared and refilled in place rather than replaced, so
            // views bound to it see the change through collection events.
            if (Items == null)
            {
                Items = new ObservableCollection<Models.PupilPoint>(points);
            }
            else
            {
                Items.Clear();
                foreach (var item in points)
                    Items.Add(item);
            }
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// SelectAction sets _PeriodType before calling this, so the lookup uses the group the user
    /// picked. If the lookup finds nothing, the old dates stay but the list is still refiltered.
    /// </summary>
    private void ApplySelectedResult(ItemModel selectedItem)
    {
        _PeriodID = selectedItem.ItemID;
        var schoolPeriod = _PeriodData.GetSchoolPeriod(_PeriodType, _PeriodID);
        if (schoolPeriod != null)
        {
            _StartDate = schoolPeriod.StartDate;
            _EndDate = schoolPeriod.EndDate;
        }
        FilterList();
    }

    /// <summary>
    /// Opens only after a fetch built _PeriodData. Groups with no periods contribute no filter.
    /// </summary>
    private async Task OnFilterOpen()
    {
        if (_PeriodData != null)
        {
            var periodFilterModels = new List<PeriodFilterModel>();
            periodFilterModels.AddRange(GetFilters(_PeriodData.Semesters, ResourceStrings.Period, ResourceStrings.SchoolPeriods, PeriodType.Semester));
            periodFilterModels.AddRange(GetFilters(_PeriodData.Months, ResourceStrings.Month, ResourceStrings.Months, PeriodType.Month));
            periodFilterModels.AddRange(GetFilters(_PeriodData.Weeks, ResourceStrings.Week, ResourceStrings.Weeks, PeriodType.Week));

            await PopupPageNavigation.NavigateAsync(new PeriodFilterPopupPage(new PeriodFilterViewModel(ResourceStrings.Filter, periodFilterModels)));
        }
    }

    /// <summary>
    /// async void because it runs as a Command handler. PupilPointSaved is passed so the popup can
    /// trigger a refetch after saving.
    /// </summary>
    private async void OnAddPupilPoint()
    {
        await PopupPageNavigation.NavigateAsync(new PupilPointPopupPage(new PupilPointViewModel(_PupilPointTypes, PupilPointSaved, SelectedFilter.SelectedID, ManipulationPointEnum.Add)));
    }

    private async void OnSubtractPupilPoint()
    {
        await PopupPageNavigation.NavigateAsync(new PupilPointPopupPage(new PupilPointViewModel(_PupilPointTypes, PupilPointSaved, SelectedFilter.SelectedID, ManipulationPointEnum.Subtract)));
    }

    /// <summary>
    /// Passes false so a null response clears the list instead of leaving stale rows.
    /// </summary>
    public async void PupilPointSaved()
    {
        await fetchAndFilterList(false);
    }


    /// <summary>
    /// Returns zero or one filter model, depending on whether the period list has entries.
    /// </summary>
    private List<PeriodFilterModel> GetFilters(List<SchoolPeriodModel> schoolPeriods, String filterName, String itemsHeader, PeriodType periodType)
    {
        var filters = new List<PeriodFilterModel>();

        var items = schoolPeriods?.Select(x => new ItemModel()
        {
            ItemID = x.PeriodID,
            ItemName = x.ToName(),
            FilterType = FilterType.None,
            IsSelected = _PeriodType == periodType && x.PeriodID == _PeriodID
        }).ToList() ?? new List<ItemModel>();

        if (items.Any())
        {
            var selectedItem = items.FirstOrDefault(x => x.IsSelected == true);

            filters.Add(new PeriodFilterModel()
            {
                FilterName = filterName,
                ItemsHeader = itemsHeader,
                Items = items,
                SelectedItem = selectedItem,
                IsSelected = selectedItem != null,
                SelectAction = (selectedItem) =>
                {
                    // The lambda's selectedItem is the user's choice, not the outer preselected
                    // item it shadows.
                    _PeriodType = periodType;
                    ApplySelectedResult(selectedItem);
                    return Task.CompletedTask;
                }
            });
        }

        return filters;
    }

    private async Task OnShowPoint(Models.PupilPoint pupilPoint)
    {
        // The sum row has no history, and rows with empty history open nothing.
        if (pupilPoint.HistoryPupilPoints != null && pupilPoint.HistoryPupilPoints.Any() && pupilPoint.PointItemType != PointItemType.SumPoints)
        {
            await PopupPageNavigation.NavigateAsync(new PupilPointDetailsPopupPage(new PupilPointDetailsViewModel(pupilPoint.HistoryPupilPoints, pupilPoint.PointTypeName, pupilPoint.PointItemType == PointItemType.TypePoints)));
        }
    }

    /// <summary>
    /// Derives month and week periods covering the span from the earliest semester start to the
    /// latest semester end. With no semesters it returns null, which disables the filter popup and
    /// triggers the fallback range.
    /// </summary>
    private PeriodData PopulatePeriodData(List<SchoolPeriodModel> semesters)
    {
        if (semesters != null && semesters.Any())
        {
            PeriodData periodData = new PeriodData()
            {
                Semesters = semesters,
                Months = new List<SchoolPeriodModel>(),
                Weeks = new List<SchoolPeriodModel>()
            };

            DateTime startSchoolDate = semesters.Min(x => x.StartDate);
            DateTime endSchoolDate = semesters.Max(x => x.EndDate);

            int monthIterator = 0;
            // Months step from the school start date, not from calendar month starts. A Sep 15
            // start gives Sep 15–Oct 14, then Oct 15–Nov 14. AddMonths clamps the day, so a Jan 31
            // start moves to Feb 28 and stays on the 28th afterwards.
            for (DateTime currentDate = startSchoolDate; currentDate <= endSchoolDate; currentDate = currentDate.AddMonths(1))
            {
                // Only periods starting on or before today are offered, except that the first one
                // is always kept even when school starts in the future.
                if (currentDate <= DateTime.Today || !periodData.Months.Any())
                {
                    periodData.Months.Add(new SchoolPeriodModel()
                    {
                        PeriodID = monthIterator++,
                        Name = currentDate.ToString("MMMM"),
                        StartDate = currentDate,
                        EndDate = currentDate.AddMonths(1).AddDays(-1)
                    });
                }
            }

            int weekIterator = 0;
            // Weeks are 7-day blocks aligned to the start date's weekday, so they don't follow
            // calendar weeks.
            for (DateTime currentDate = startSchoolDate; currentDate <= endSchoolDate; currentDate = currentDate.AddDays(7))
            {
                if (currentDate <= DateTime.Today || !periodData.Weeks.Any())
                {
                    periodData.Weeks.Add(new SchoolPeriodModel()
                    {
                        PeriodID = weekIterator++,
                        Name = currentDate.ToShortDateString() + " - " + currentDate.AddDays(6).ToShortDateString(),
                        StartDate = currentDate,
                        EndDate = currentDate.AddDays(6)
                    });
                }
            }

            return periodData;
        }
        else
        {
            return null;
        }
    }

    #endregion
}

/*
 * Builds the course list for the selected pupil and lets the user narrow it by school period and
 * open a course's detail page. A pupil change from the base page model calls onPupilChanged, which
 * fetches class courses through the service callback unless payment is required. The fetched data
 * and the chosen period are kept in _PupilClassCourseData and _PeriodID. FilterList rebuilds Items
 * from them, adding three progress charts per course. The period can later be changed through the
 * filter popup, whose selection action stores the new period and calls FilterList again. Selecting
 * a course pushes the course page for the current pupil.
 */
using CommunityToolkit.Maui.Core.Extensions;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Services;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.Course;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Popups;
using System.Collections.ObjectModel;
using Color = Microsoft.Maui.Graphics.Color;

namespace SchoolApp.ViewModels.Course;

public class PupilCourseListViewModel : BasePupilPageModel
{
    private ObservableCollection<PupilCourseModel> _Items;
    private double _ChartHeight;
    private int _PeriodID;
    private string _PeriodName;
    private PupilCourseModel _SelectedItem;
    private PupilClassCourseListData _PupilClassCourseData;
    protected override List<FilterType> FetchTypes => new() { FilterType.Pupil };

    public ObservableCollection<PupilCourseModel> Items
    {
        get => _Items;
        set
        {
            _Items = value;
            RaisePropertyChanged("Items");
        }
    }

    public double ChartHeight
    {
        get { return _ChartHeight; }
        set
        {
            _ChartHeight = value;
            RaisePropertyChanged("ChartHeight");
        }
    }

    public string PeriodName
    {
        get { return _PeriodName; }
        set
        {
            _PeriodName = value;
            RaisePropertyChanged("PeriodName");
        }
    }

    public PupilCourseModel SelectedItem
    {
        get { return _SelectedItem; }
        set
        {
            _SelectedItem = value;
            RaisePropertyChanged("SelectedItem");
            // The handler runs only for a non-null value, and the selection is then reset to null.
            // That reset enters the setter again but only raises the change, so tapping the same
            // course again still triggers navigation.
            if (SelectedItem != null)
            {
                SelectedItemChanged(SelectedItem);
                SelectedItem = null;
            }
        }
    }

    public override void Init(object initData)
    {
        // Items is created before base.Init runs, so list updates made during or after base
        // initialisation fill an existing collection.
        Items = new ObservableCollection<PupilCourseModel>();
        base.Init(initData);
        TopMenuCommands = new List<TopMenuCommand>
        {
            new("\uf0b0", new Command(async () => { await OnFilterOpen(); }))
        };
        // The chart area takes a third of the screen height, for example 900 gives 300.
        ChartHeight = App.ScreenHeight / 3;
    }

    protected override async Task onPupilChanged(bool initial)
    {
        if (!RequirePayment)
        {
            IsEmpty = false;
            await fetchAndFilterList(initial);
        }
        else
        {
            // When payment is required nothing is fetched. On a later pupil switch, the previous
            // pupil's data and courses are cleared so they are not shown for the new pupil.
            if (!initial)
            {
                _PupilClassCourseData = null;
                Items?.Clear();
            }
        }
    }

    private async Task fetchAndFilterList(bool initial)
    {
        // The initial flag decides whether the period is chosen here. Later pupil changes keep the
        // current _PeriodID.
        await ServiceHelper.GetService<IClassCourseService>().GetPupilClassCourseList(SelectedFilter.SelectedID, (pupilClassCourseData) =>
        {
            if (pupilClassCourseData != null)
            {
                _PupilClassCourseData = pupilClassCourseData;

                if (initial)
                {
                    // This uses the period that contains today, otherwise the one with the
                    // earliest StartDate, otherwise -1. For example, with Sep–Dec and Jan–May
                    // periods, 10 Feb selects Jan–May and a summer date selects Sep–Dec.
                    _PeriodID = _PupilClassCourseData?.SchoolPeriodList?.FirstOrDefault(x => x.StartDate <= DateTime.Today && DateTime.Today <= x.EndDate)?.PeriodID ??
                                _PupilClassCourseData?.SchoolPeriodList?.OrderBy(x => x.StartDate).FirstOrDefault()?.PeriodID ?? -1;
                    // With _PeriodID at -1, the label shows the prefix with an empty name.
                    PeriodName = $"{ResourceStrings.Period}: {(_PeriodID != -1 ? _PupilClassCourseData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID).ToName() : "")}";
                }

                FilterList();
            }
            else if (!initial)
            {
                _PupilClassCourseData = null;
                Items?.Clear();
            }
        });
    }

    public void FilterList()
    {
        // The list is rebuilt only while the pupil filter type is selected. In any other case
        // Items is left unchanged.
        if (SelectedFilter?.SelectedType == FilterType.Pupil)
        {
            if (_PupilClassCourseData != null)
            {
                // Tooltips are half the screen width plus 20, for example 400 gives 220.
                double toolTipWidth = App.ScreenWidth / 2 + 20;

                // Charts are shown unless the school settings explicitly turn them off. Missing
                // settings count as true.
                var showChart = ServiceHelper.GetService<ISession>().School.SchoolSettings?.EducationSettings?.ShowCourseGraphs ?? true;
                // A course is kept if it belongs to the chosen period or runs the whole year. With
                // _PeriodID at -1, this normally keeps only whole-year courses. The result is
                // sorted by name.
                var courses = _PupilClassCourseData.ClassCourseList.Where(l => l.PeriodID == _PeriodID || l.IsWholeYear).OrderBy(x => x.Name).Select(x =>
                {
                    var course = new PupilCourseModel
                    {
                        DisciplineName = x.DisciplineName,
                        ID = x.ID,
                        Name = x.Name,
                        TeacherFullName = x.TeacherFullName,
                        ShowChart = showChart
                    };

                    // The ideal, current and future series each get their own colour and tooltip
                    // text, so they can be told apart on one chart.
                    if (x.IdealPupilChart != null && !x.IdealPupilChart.IsEmpty())
                    {
                        course.IdealPupilChart = new PupilChart
                        {
                            Color = Color.FromArgb("#43aa8b"),
                            Points = x.IdealPupilChart.Points.Select(y => new PupilChartPoint
                            {
                                ToolTip = ResourceStrings.InitialPlan,
                                ToolTipWidth = toolTipWidth,
                                Color = Color.FromArgb("#43aa8b"),
                                XValue = y.Date,
                                YValue = y.Value
                            }).ToList()
                        };
                    }
                    else
                    {
                        // When a source chart is null or has IsEmpty true, the course still gets a
                        // chart holding one default point. All three chart properties are
                        // therefore never null for the view.
                        course.IdealPupilChart = new PupilChart
                        {
                            Points = new List<PupilChartPoint>() { new PupilChartPoint() }
                        };
                    }

                    if (x.CurrentPupilChart != null && !x.CurrentPupilChart.IsEmpty())
                    {
                        course.CurrentPupilChart = new PupilChart
                        {
                            Color = Color.FromArgb("#f9c74f"),
                            Points = x.CurrentPupilChart.Points.Select(y => new PupilChartPoint
                            {
                                ToolTip = ResourceStrings.PassedOnThisDate,
                                ToolTipWidth = toolTipWidth,
                                Color = Color.FromArgb("#f9c74f"),
                                XValue = y.Date,
                                YValue = y.Value
                            }).ToList()
                        };
                    }
                    else
                    {
                        course.CurrentPupilChart = new PupilChart
                        {
                            Points = new List<PupilChartPoint>() { new PupilChartPoint() }
                        };
                    }

                    if (x.FuturePupilChart != null && !x.FuturePupilChart.IsEmpty())
                    {
                        course.FuturePupilChart = new PupilChart
                        {
                            Color = Color.FromArgb("#9289ca"),
                            Points = x.FuturePupilChart.Points.Select(y => new PupilChartPoint
                            {
                                ToolTip = ResourceStrings.IndividualPlan,
                                ToolTipWidth = toolTipWidth,
                                Color = Color.FromArgb("#9289ca"),
                                XValue = y.Date,
                                YValue = y.Value
                            }).ToList()
                        };
                    }
                    else
                    {
                        course.FuturePupilChart = new PupilChart
                        {
                            Points = new List<PupilChartPoint>() { new PupilChartPoint() }
                        };
                    }

                    return course;
                })
                .ToList();

                // The existing collection is refilled rather than replaced, so bound views keep
                // their reference.
                if (Items == null)
                {
                    Items = new ObservableCollection<PupilCourseModel>(courses);
                }
                else
                {
                    Items.Clear();
                    foreach (var course in courses)
                        Items.Add(course);
                }
            }
        }
    }

    private async Task OnFilterOpen()
    {
        // The popup opens only after data has loaded. Without periods it opens with an empty
        // filter list.
        if (_PupilClassCourseData != null)
        {
            var filters = new List<FilterModel>();
            var periods = _PupilClassCourseData.SchoolPeriodList?.Select(x => new ItemModel { ItemID = x.PeriodID, ItemName = x.ToName(), FilterType = FilterType.None }).ToList() ?? new List<ItemModel>();

            if (periods.Any())
            {
                filters.Add(new FilterModel
                {
                    FilterName = PeriodName,
                    PrefixSelectedName = ResourceStrings.Period,
                    ItemsHeader = ResourceStrings.SchoolPeriods,
                    Items = periods,
                    SelectedItem = periods.FirstOrDefault(x => x.ItemID == _PeriodID),
                    SelectAction = applyPeriodSelectedResult
                });
            }

            await PopupPageNavigation.NavigateAsync<FilterPopupPage>(new FilterPopupPage(new FilterViewModel(ResourceStrings.Filter, filters)));
        }
    }

    /// <summary>
    /// Stores the chosen period, rebuilds the label and refilters at once. Nothing is awaited, so
    /// it returns a completed task.
    /// </summary>
    private Task applyPeriodSelectedResult(ItemModel selectedItem)
    {
        _PeriodID = selectedItem.ItemID;
        PeriodName = $"{ResourceStrings.Period}: {_PupilClassCourseData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID)?.ToName()}";
        FilterList();

        return Task.CompletedTask;
    }

    /// <summary>
    /// This is async void because it is started from the SelectedItem setter, which cannot await.
    /// It passes the selected course and the currently filtered pupil ID to the detail page.
    /// </summary>
    private async void SelectedItemChanged(PupilCourseModel item)
    {
        if (item != null)
        {
            await this.PushPageModel<PupilCourseViewModel, PupilCoursePage>(new PupilCourseViewInitData
            {
                CourseInfo = item,
                PupilID = SelectedFilter.SelectedID
            });
        }
    }
}

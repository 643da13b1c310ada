/*
 * Downloads a teacher's lesson tests from the pupil daybook service and shows them in Items,
 * filtered by school period and by discipline. Each time the view appears, Refresh(true) runs, so
 * the period and the discipline picker are set again from fresh data. FilterList then rebuilds
 * Items from the shared _TeacherTestData, _PeriodID, SelectedFilter and _Disciplines. The filter
 * popup changes the period through applyPeriodSelectedResult, and the discipline picker changes
 * the discipline through applySelection. Opening a test that needs attention shows a web popup
 * whose close callback calls Refresh(false), which reloads the data but keeps the current filters.
 */
using System.Collections.ObjectModel;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Popups;

namespace SchoolApp.ViewModels.PupilDaybook;

public class TeacherTestListViewModel : BasePageModel
{
    /// <summary>
    /// Holds the chosen discipline id, where -1 would mean any discipline. It is only assigned in
    /// the initial branch of Refresh, and FilterList reads it, so it must be set before any
    /// filtering.
    /// </summary>
    private SelectedFilter SelectedFilter;
    private ObservableCollection<TeacherTest> _Items;
    /// <summary>
    /// -1 when no period could be chosen, in which case FilterList finds no matching period and
    /// does not filter by date.
    /// </summary>
    private int _PeriodID;
    private string _PeriodName;

    public ObservableCollection<TeacherTest> Items
    {
        get => _Items;
        set
        {
            _Items = value;
            RaisePropertyChanged(nameof(Items));
        }
    }

    /// <summary>
    /// Last non-null download, reused by FilterList and the filter popup without fetching again.
    /// </summary>
    private TeacherTestData _TeacherTestData;
    /// <summary>
    /// Maps the generated discipline ids used by the picker back to discipline names.
    /// </summary>
    private List<Discipline> _Disciplines;

    public string PeriodName
    {
        get => _PeriodName;
        set
        {
            _PeriodName = value;
            RaisePropertyChanged(nameof(PeriodName));
        }
    }

    /// <summary>
    /// Items is created before base.Init so the list is never null while binding. FilterModel stays
    /// empty until Refresh fills it with disciplines, and the single top menu command opens the
    /// period filter.
    /// </summary>
    public override void Init(object initData)
    {
        Items = new ObservableCollection<TeacherTest>();
        base.Init(initData);
        FilterModel = new ItemFilterPickerModel();
        
        TopMenuCommands = new List<TopMenuCommand>
        {
            new("\uF0B0",
                new Command(async () =>
                    {
                        await OnFilterOpen();
                    })),
        };
    }

    public override async void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);
        await Refresh(true);
    }

    private async Task Refresh(bool initial)
    {
        using var h = new BusyHelper(this, ResourceStrings.Downloading);
        // If the callback gets null data or an empty TestList, the earlier data, filters and Items
        // stay as they were.
        await ServiceHelper.GetService<IPupilDaybookService>().GetTeacherTest(testData =>
        {
            if (testData != null)
            {
                _TeacherTestData = testData;
                if (_TeacherTestData?.TestList?.Any() == true)
                {
                    if (initial)
                    {
                        // Uses the period that contains today, or else the one with the earliest
                        // StartDate, or else -1. For example, with Sep 1–Dec 31 and Jan 1–May 31,
                        // a date of Feb 10 picks the second period, and a date in summer picks the
                        // first.
                        _PeriodID = _TeacherTestData?.SchoolPeriodList
                            ?.FirstOrDefault(x =>
                                x.StartDate <= DateTime.Today && DateTime.Today <= x.EndDate)?.PeriodID ??
                                    _TeacherTestData?.SchoolPeriodList?.OrderBy(x => x.StartDate)
                                        .FirstOrDefault()?.PeriodID ?? -1;
                        PeriodName = $"{ResourceStrings.Period}: " + (_PeriodID == -1
                            ? ""
                            : _TeacherTestData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID)
                                .ToName());

                        var index = 1;
                        // Distinct discipline names are sorted and then numbered from 1, so "Art"
                        // and "Math" become ids 1 and 2.
                        _Disciplines = _TeacherTestData.TestList.Select(x => x.DisciplineName).Distinct().OrderBy(x => x)
                            .ToList()
                            .Select(x => new Discipline
                            {
                                Id = index++,
                                Name = x
                            }).ToList();
                        var items = _Disciplines.Select(x => new ItemModel
                        {
                            ItemID = x.Id,
                            ItemName = x.Name,
                            FilterType = FilterType.None
                        }).ToList();
                        // TestList is non-empty here, so there is at least one discipline, and the
                        // first one alphabetically is preselected.
                        var first = items[0];
                        SelectedFilter = new SelectedFilter()
                        {
                            SelectedID = first.ItemID,
                            SelectedType = first.FilterType,
                        };

                        ((ItemFilterPickerModel)FilterModel).Init(items, first, ResourceStrings.Discipline,
                            ResourceStrings.Disciplines, applySelection);
                    }

                    // Runs after every successful download, including Refresh(false), and keeps
                    // the current period and discipline.
                    FilterList();
                }
            }
        });
    }

    private void FilterList()
    {
        if (_TeacherTestData != null)
        {
            // Null when _PeriodID is -1 or does not match any period, which turns off the date
            // condition below.
            var selectedPeriod = _TeacherTestData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID);
            // A test is kept when its Day falls within the period, ends included, and its
            // discipline name matches the selected id. Results are ordered by Day and then
            // StartTime, and each one is turned into a display row.
            var testData = _TeacherTestData.TestList.Where(l => (selectedPeriod == null || (selectedPeriod.StartDate <= l.Day && l.Day <= selectedPeriod.EndDate)) &&
                                                                (SelectedFilter.SelectedID == -1 ||
                                                                 l.DisciplineName == _Disciplines
                                                                     .FirstOrDefault(d => d.Id == SelectedFilter.SelectedID)
                                                                     ?.Name)).OrderBy(x => x.Day)
                .ThenBy(x => x.StartTime).Select(x =>
                    new TeacherTest
                    {
                        DisciplineName = x.DisciplineName,
                        Day = x.Day,
                        Time = x.StartTime.ToString("hh\\:mm") + " - " + x.EndTime.ToString("hh\\:mm"),
                        HasDateAndTime = x.LessonType == LessonType.Lesson,
                        Tests = x.Tests.Select(test => new TeacherTestItem
                        {
                            TestID = test.TestID,
                            Status = test.Status,
                            TestColor = test.Status is LessonTestStatus.NotCheckedFilled or LessonTestStatus.Late ?
                                test.Status == LessonTestStatus.Late ? "#27c24c" : "#ff902b" :
                                    "#91919c",
                            TestName = test.TestName,
                            AdditionalInfo = test.DueDate.HasValue
                                    ? $"({test.DueDate.Value.ToString("dd-MM")} - {test.CompletedNumber}/{test.TotalNumber})"
                                    : $"({test.CompletedNumber}/{test.TotalNumber})",
                            IsClass = test.IsClass,
                            TestPupilIDs = test.TestPupilIDs,
                            OpenTestCommand = new Command(async () =>
                            {
                                // Only these two statuses open the web view. Tapping a test with
                                // any other status does nothing.
                                if (test.Status is LessonTestStatus.NotCheckedFilled or LessonTestStatus.Late)
                                {
                                    // The query passes every pupil test id joined by commas,
                                    // together with the lesson id and the lesson type.
                                    await PopupPageNavigation.NavigateAsync<WebPopupPage>(
                                        new WebPopupPage(new WebViewModel(
                                            $"/TeacherLesson/TestView?testIDs={string.Join(",", test.TestPupilIDs.Select(t => t.ToString()))}&lessonTimetableID={x.LessonID.ToString()}&isMobile=true&lessonType={x.LessonType.GetHashCode()}",
                                            ResourceStrings.Test, async void () =>
                                            {
                                                // Passing false reloads after the popup closes
                                                // without resetting the selected period or
                                                // discipline.
                                                await Refresh(false);
                                            })));
                                }
                            })
                        }).ToList()
                    }).ToList();

            // The existing collection is cleared and refilled rather than replaced, so the object
            // bound to the view stays the same.
            if (Items == null)
            {
                Items = new ObservableCollection<TeacherTest>(testData);
            }
            else
            {
                Items.Clear();
                foreach (var tps in testData)
                {
                    Items.Add(tps);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing until data has been downloaded. Only the period filter is offered here, and if
    /// there are no periods the popup opens with an empty filter list.
    /// </summary>
    private async Task OnFilterOpen()
    {
        if (_TeacherTestData != null)
        {
            var items = new List<FilterModel>();
            var periodItems = _TeacherTestData.SchoolPeriodList?.Select(x => new ItemModel
            {
                ItemID = x.PeriodID,
                ItemName = x.ToName(),
                FilterType = FilterType.None
            }).ToList() ?? new List<ItemModel>();
            if (periodItems.Any())
            {
                items.Add(new FilterModel()
                {
                    FilterName = PeriodName ?? string.Empty,
                    PrefixSelectedName = ResourceStrings.Period,
                    ItemsHeader = ResourceStrings.SchoolPeriods,
                    Items = periodItems,
                    SelectedItem = periodItems.FirstOrDefault(x => x.ItemID == _PeriodID),
                    SelectAction = applyPeriodSelectedResult
                });
            }

            await PopupPageNavigation.NavigateAsync<FilterPopupPage>(
                new FilterPopupPage(
                    new FilterViewModel(ResourceStrings.Filter, items)));
        }
    }


    /// <summary>
    /// Accepts any period from the popup, rebuilds PeriodName from the period list, and filters
    /// again at once.
    /// </summary>
    private Task applyPeriodSelectedResult(ItemModel selectedItem)
    {
        _PeriodID = selectedItem.ItemID;
        PeriodName =
            $"{ResourceStrings.Period}: " + _TeacherTestData.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID)
                ?.ToName();
        FilterList();

        return Task.CompletedTask;
    }

    /// <summary>
    /// Filters again only when the discipline id has actually changed.
    /// </summary>
    private Task applySelection(ItemModel item)
    {
        if (SelectedFilter.SelectedID != item.ItemID)
        {
            SelectedFilter.SelectedID = item.ItemID;
            FilterList();
        }

        return Task.CompletedTask;
    }
}

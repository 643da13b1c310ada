/*
 * Loads one pupil's tests through IPupilDaybookService, chooses a default school period and the
 * "All" discipline on the first load, and fills Items with the tests that match both choices.
 * onPupilChanged calls fetchAndFilterList, whose callback caches the returned PupilTestData and
 * calls FilterList. The top-menu filter popup changes _PeriodID or _DisciplineID through the two
 * apply methods, which run FilterList again on the cached data without a new fetch. Closing a
 * test's web popup fetches again with initial false, so the chosen period and discipline are kept
 * across the reload.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System;
using Microsoft.Maui.Controls;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Synchronization;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Page;
using SchoolApp.Resx;
using SchoolApp.Base.Helpers;
using SchoolApp.RestService;
using SchoolApp.ViewModels.Popups;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.PupilDaybook
{
    public class PupilTestListViewModel : BasePupilPageModel
    {
        #region Private Properties

        ObservableCollection<PupilTest> _Items;
        /// <summary>
        /// Holds -1 when the data has no periods; unless a period really has that ID, no period
        /// then matches and FilterList applies no date limit.
        /// </summary>
        int _PeriodID;
        string _PeriodName;
        /// <summary>
        /// Holds -1 for "All"; other values are 1-based positions in the alphabetical
        /// discipline-name list built on the first load, not ids from the server.
        /// </summary>
        int _DisciplineID;
        string _DisciplineName;

        /// <summary>
        /// Holds the last non-null fetch result; FilterList and OnFilterOpen read only this cache.
        /// </summary>
        PupilTestData _PupilTestData;
        List<Discipline> _Disciplines;
        #endregion

        #region Properties
        protected override List<FilterType> FetchTypes => new List<FilterType> { FilterType.Pupil };

        public ObservableCollection<PupilTest> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged("Items");
            }
        }

        public string PeriodName
        {
            get => _PeriodName;
            set
            {
                _PeriodName = value;
                RaisePropertyChanged("PeriodName");
            }
        }

        public string DisciplineName
        {
            get => _DisciplineName;
            set
            {
                _DisciplineName = value;
                RaisePropertyChanged("DisciplineName");
            }
        }
        #endregion

        #region Override Method

        public override void Init(object initData)
        {
            // Items starts as an empty collection, so the view has something to bind to before any
            // fetch completes.
            Items = new ObservableCollection<PupilTest>();
            base.Init(initData);

            // The single top-menu command opens the filter popup; OnFilterOpen does nothing until
            // a fetch has cached data.
            TopMenuCommands = new List<TopMenuCommand>
            {
                new TopMenuCommand("\uf0b0", new Command(async()=> { await OnFilterOpen(); }))
            };
        }

        protected override async Task onPupilChanged(bool initial)
        {
            // When payment is required, nothing is fetched. On a later pupil change the previous
            // pupil's tests are cleared; on the first call the list stays as it is.
            if (RequirePayment)
            {
                if (!initial)
                    Items?.Clear();
                return;
            }

            IsEmpty = false;
            await fetchAndFilterList(initial);
        }
        #endregion

        async Task fetchAndFilterList(bool initial)
        {
            // The result comes back through the callback. A null result keeps the earlier cache
            // and, when initial is false, empties Items.
            await ServiceHelper.GetService<IPupilDaybookService>().GetPupilTest(SelectedFilter.SelectedID, (pupilTestData) =>
            {
                if (pupilTestData != null)
                {
                    _PupilTestData = pupilTestData;

                    if (initial)
                    {
                        // The default period is the one whose dates include today, with both ends
                        // inclusive. If none does, the earliest by StartDate is used, and if there
                        // are no periods, -1. Example: with periods Sep 1–Dec 31 and Jan 1–Jun 30
                        // and today Jul 15, no period contains today, so Sep 1–Dec 31 is picked.
                        SchoolPeriodModel currentPeriod = _PupilTestData.SchoolPeriodList?.FirstOrDefault(x => x.StartDate <= DateTime.Today && DateTime.Today <= x.EndDate);
                        _PeriodID = currentPeriod?.PeriodID ?? _PupilTestData.SchoolPeriodList?.OrderBy(x => x.StartDate).FirstOrDefault()?.PeriodID ?? -1;
                        PeriodName = ResourceStrings.Period + ": " +
                            (_PeriodID == -1 ? "" : _PupilTestData.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID)?.ToName());

                        int index = 1;

                        // The distinct names are sorted and numbered from 1. For example, tests in
                        // Math, Art and Math give Art=1 and Math=2. "All" is then inserted at
                        // position 0 with id -1, so First() is always "All".
                        List<string> dis = _PupilTestData.TestList?.Select(x => x.DisciplineName).Distinct().ToList() ?? new List<string>();
                        _Disciplines = dis.OrderBy(x => x).Select(x => new Discipline { Name = x, Id = index++ }).ToList();
                        _Disciplines.Insert(0, new Discipline { Id = -1, Name = ResourceStrings.All });
                        _DisciplineID = -1;
                        DisciplineName = ResourceStrings.Discipline + ": " + _Disciplines.First().Name;
                    }

                    // This runs on every non-null fetch, so a reload keeps the current period and
                    // discipline choices.
                    FilterList();
                    return;
                }
                else
                    if (!initial)
                    Items?.Clear();
            });
        }

        public void FilterList()
        {
            if (SelectedFilter?.SelectedType == FilterType.Pupil && _PupilTestData != null)
            {
                SchoolPeriodModel selectedPeriod = _PupilTestData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID);

                // A test passes when no period matches _PeriodID or its Day lies inclusively
                // within that period, and when "All" is chosen or its discipline name equals the
                // name stored for _DisciplineID. Graded tests show points such as "7/10"; all
                // other tests show the due date as day-month. The list is ordered by day, then
                // start time.
                List<PupilTest> pupilTests = _PupilTestData.TestList?.Where(l => (selectedPeriod == null || (selectedPeriod.StartDate <= l.Day && l.Day <= selectedPeriod.EndDate)) && (_DisciplineID == -1 || l.DisciplineName == _Disciplines.FirstOrDefault(d => d.Id == _DisciplineID)?.Name))
                        .OrderBy(x => x.Day)
                        .ThenBy(x => x.StartTime)
                        .Select(x => new PupilTest
                        {
                            DisciplineName = x.DisciplineName,
                            Day = x.Day,
                            Time = $"{x.StartTime.ToString("hh\\:mm")} - {x.EndTime.ToString("hh\\:mm")}",
                            IsCompleted = x.IsCompleted,
                            Status = x.Status,
                            TestID = x.TestID,
                            TestName = x.TestName,
                            TestDescription = x.TestDescription,
                            TestPupilID = x.TestPupilID,
                            AdditionalInfo = x.Status != LessonTestStatus.Graded ? x.DueDate?.ToString("dd-MM") : $"{x.PupilPoint}/{x.MaximunPoint}",
                            TestColor = (x.Status == LessonTestStatus.Test || x.Status == LessonTestStatus.Warned || x.Status == LessonTestStatus.Graded) ? x.IsCompleted ? "#27c24c" : "#ff902b" : "#91919c",
                            IsClass = x.IsClass,
                            OpenTestCommand = new Command(async () =>
                            {
                                // Only these three statuses open the test page. They are the same
                                // statuses that get green (completed) or orange colouring; every
                                // other status is shown grey and does nothing when tapped.
                                if (x.Status == LessonTestStatus.Test || x.Status == LessonTestStatus.Warned || x.Status == LessonTestStatus.Graded)
                                {
                                    // Graded tests open with reviewMode=1 and all others with
                                    // reviewMode=0. The callback given to WebViewModel fetches
                                    // again with initial false.
                                    string url = $"/PupilLesson/TestQuestion?testID={x.TestPupilID}&reviewMode={(x.Status == LessonTestStatus.Graded ? "1" : "0")}&isMobile=true";
                                    await PopupPageNavigation.NavigateAsync<WebPopupPage>(new WebPopupPage(new WebViewModel(url, ResourceStrings.Test, async () => { await fetchAndFilterList(false); })));
                                }
                            })
                        })
                        .ToList() ?? new List<PupilTest>();

                // An existing collection is refilled in place rather than replaced, so anything
                // bound to that instance sees the new contents.
                if (Items == null)
                    Items = new ObservableCollection<PupilTest>(pupilTests);
                else
                {
                    Items.Clear();
                    foreach (PupilTest test in pupilTests)
                        Items.Add(test);
                }
            }
        }

        async Task OnFilterOpen()
        {
            // With no cached data, no popup is opened.
            if (_PupilTestData != null)
            {
                List<FilterModel> filters = new List<FilterModel>();
                List<ItemModel> periodItemModels = _PupilTestData.SchoolPeriodList?.Select(x => new ItemModel
                {
                    ItemID = x.PeriodID,
                    ItemName = x.ToName(),
                    FilterType = FilterType.None
                }).ToList() ?? new List<ItemModel>();

                // The period section appears only when there are periods. Its SelectedItem is null
                // while _PeriodID matches none of them.
                if (periodItemModels.Any())
                    filters.Add(new FilterModel
                    {
                        FilterName = PeriodName,
                        PrefixSelectedName = ResourceStrings.Period,
                        ItemsHeader = ResourceStrings.SchoolPeriods,
                        Items = periodItemModels,
                        SelectedItem = periodItemModels.FirstOrDefault(x => x.ItemID == _PeriodID),
                        SelectAction = applyPeriodSelectedResult
                    });

                // The items are sorted again by name, so "All" takes its alphabetical place by its
                // localized text instead of staying first.
                List<ItemModel> disciplineItemModels = _Disciplines?.OrderBy(x => x.Name).Select(x => new ItemModel
                {
                    ItemID = x.Id,
                    ItemName = x.Name,
                    FilterType = FilterType.None
                }).ToList() ?? new List<ItemModel>();

                if (disciplineItemModels.Any())
                    filters.Add(new FilterModel
                    {
                        FilterName = DisciplineName,
                        PrefixSelectedName = ResourceStrings.Discipline,
                        ItemsHeader = ResourceStrings.Disciplines,
                        Items = disciplineItemModels,
                        SelectedItem = disciplineItemModels.FirstOrDefault(x => x.ItemID == _DisciplineID),
                        SelectAction = applyDisciplineSelectedResult
                    });

                await PopupPageNavigation.NavigateAsync<FilterPopupPage>(new FilterPopupPage(new FilterViewModel(ResourceStrings.Filter, filters)));
            }
        }
        Task applyPeriodSelectedResult(ItemModel selectedItem)
        {
            // The id comes from a period item built in OnFilterOpen. If no period matches,
            // PeriodName shows only the prefix.
            _PeriodID = selectedItem.ItemID;
            PeriodName = ResourceStrings.Period + ": " + _PupilTestData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID)?.ToName();
            FilterList();

            return Task.CompletedTask;
        }

        Task applyDisciplineSelectedResult(ItemModel selectedItem)
        {
            _DisciplineID = selectedItem.ItemID;
            // The item ids come from _Disciplines, so the name is looked up by the same id that
            // FilterList will compare against.
            DisciplineName = ResourceStrings.Discipline + ": " + _Disciplines.FirstOrDefault(x => x.Id == _DisciplineID).Name;
            FilterList();

            return Task.CompletedTask;
        }
    }
}

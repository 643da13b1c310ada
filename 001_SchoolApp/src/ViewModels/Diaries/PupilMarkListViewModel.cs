/*
 * Shows the marks of the pupil chosen in the filter, grouped by day within one school period and
 * topped by a total row. On a pupil change, onPupilChanged either skips fetching when payment is
 * required or calls fetchAndFilterList. That fetch picks a default period and calls FilterList.
 * FilterList rebuilds Items from the shared _PupilMarkData and _PeriodID. The filter popup opened
 * from the top menu changes _PeriodID through applyPeriodSelectedResult and rebuilds the list the
 * same way.
 */
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System.Collections.ObjectModel;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Page;
using System.Windows.Input;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Popups;
using SchoolApp.ViewModels.Popups;
using SchoolApp.Models.PickerModels;
using SchoolApp.Resx;
namespace SchoolApp.ViewModels.Diaries
{
    public class PupilMarkListViewModel : BasePupilPageModel
    {
        ObservableCollection<PupilMark> _Items;
        PupilMark _SelectedItem;
        int _PeriodID;
        string _PeriodName;
        PupilMarkData _PupilMarkData;

        protected override List<FilterType> FetchTypes => new() { FilterType.Pupil };
        public ObservableCollection<PupilMark> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public PupilMark SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
                // A selected row is reset to null straight away, so rows never stay highlighted.
                // The null check ends the nested set after one extra change notification.
                if (SelectedItem != null)
                {
                    SelectedItem = null;
                }
            }
        }

        public string PeriodName
        {
            get => _PeriodName;
            set
            {
                _PeriodName = value;
                RaisePropertyChanged(nameof(PeriodName));
            }
        }

        public override void Init(object initData)
        {
            // Items is created before base.Init runs, so later refills can clear and add to an
            // existing collection.
            Items = new ObservableCollection<PupilMark>();
            base.Init(initData);
            TopMenuCommands = new()
            {
                new(Base.Icons.FontAwesomeIcons.Filter, new Command(async () => await OnFilterOpen()))
            };
        }


        protected override async Task onPupilChanged(bool initial)
        {
            // No marks are fetched while payment is required. On the initial call the list is left
            // as it is, and on later pupil changes the previous pupil's data and rows are dropped.
            if (RequirePayment)
            {
                if (!initial)
                {
                    _PupilMarkData = null;
                    Items?.Clear();
                }
            }
            else
            {
                await fetchAndFilterList(initial);
            }
        }

        async Task fetchAndFilterList(bool initial)
        {
            // Marks are fetched for the pupil currently selected in the filter. A null result on a
            // pupil change drops the loaded data and clears the list.
            await ServiceHelper.GetService<IDiaryService>().GetPupilMarkList(SelectedFilter.SelectedID, (pupilMarkData) =>
            {
                if (pupilMarkData != null)
                {
                    _PupilMarkData = pupilMarkData;
                    // Default period: the one whose dates contain today. If today falls outside
                    // every period, the period with the earliest start date is used. If there are
                    // no periods, the value is -1.
                    _PeriodID = _PupilMarkData?.SchoolPeriodList?.FirstOrDefault(x => x.StartDate <= DateTime.Today && DateTime.Today <= x.EndDate)?.PeriodID ?? _PupilMarkData?.SchoolPeriodList?.OrderBy(x => x.StartDate).FirstOrDefault()?.PeriodID ?? -1;
                    // With -1 the label shows only the prefix, with no period name.
                    PeriodName = Resx.ResourceStrings.Period + ": " + (_PeriodID == -1 ? "" : _PupilMarkData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID).ToName());
                    FilterList();
                }
                else
                {
                    if (!initial)
                    {
                        _PupilMarkData = null;
                        Items?.Clear();
                    }
                }
            });
        }

        public void FilterList()
        {
            // Nothing is rebuilt unless the pupil filter is active and marks are loaded.
            if (SelectedFilter?.SelectedType == FilterType.Pupil && _PupilMarkData != null)
            {
                var selectedPeriod = _PupilMarkData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID);

                // If no period matches _PeriodID, every mark is kept. Days are listed in ascending
                // date order, and each day's sum counts a missing mark as 0. For example, marks 3,
                // none and 5 on one day give a sum of 8 and details shown as 3, - and 5, ordered
                // by start time.
                var dataItems = _PupilMarkData.PupilMarkList.Where(l => selectedPeriod == null || selectedPeriod.StartDate <= l.Day && l.Day <= selectedPeriod.EndDate)
                .GroupBy(x => x.Day.Date).OrderBy(x => x.Key)
                .Select(x => new PupilMark()
                {
                    Name = x.Key.ToString("dddd d MMMM"),
                    Summary = Resx.ResourceStrings.SumOfPoints + ": " + x.Sum(s => s.Mark.GetValueOrDefault()).ToString(),
                    MarkDetails = x.OrderBy(s => s.StartTime).Select(s => new PupilMarkDetail() { Mark = s.Mark == null ? "-" : s.Mark.Value.ToString(), MarkDescription = s.DisciplineName }).ToList()
                }).ToList();

                // The total row applies the same period filter to all marks and has no details.
                var totalMark = new PupilMark()
                {
                    Name = Resx.ResourceStrings.InTotal,
                    Summary = Resx.ResourceStrings.SumOfPoints + ": " + _PupilMarkData.PupilMarkList.Where(l => selectedPeriod == null || selectedPeriod.StartDate <= l.Day && l.Day <= selectedPeriod.EndDate).Sum(s => s.Mark.GetValueOrDefault()).ToString(),
                    MarkDetails = new()
                };
                // Inserting at index 0 keeps the total as the first row, above the day rows.
                dataItems.Insert(0, totalMark);



                if (Items == null)
                {
                    Items = new ObservableCollection<PupilMark>(dataItems);
                }
                else
                {
                    Items.Clear();
                    foreach (var item in dataItems)
                    {
                        Items.Add(item);
                    }
                }
            }
        }

        async Task OnFilterOpen()
        {
            // The popup opens only after marks have been loaded.
            if (_PupilMarkData != null)
            {

                var popupList = new List<FilterModel>();


                // Each ItemID is a PeriodID, so the chosen item maps straight back to a period.
                var periods = _PupilMarkData?.SchoolPeriodList
                                 ?.Select(x => new ItemModel { ItemID = x.PeriodID, ItemName = x.ToName(), FilterType = FilterType.None })
                                 .ToList() ?? new List<ItemModel>();

                // With no periods, the popup still opens but has no filter entries.
                if (periods.Any())
                {
                    popupList.Add(new FilterModel()
                    {
                        FilterName = PeriodName,
                        PrefixSelectedName = Resx.ResourceStrings.Period,
                        ItemsHeader = Resx.ResourceStrings.SchoolPeriods,
                        Items = periods,
                        SelectedItem = periods.FirstOrDefault(x => x.ItemID == _PeriodID),
                        SelectAction = applyPeriodSelectedResult
                    });
                }

                await PopupPageNavigation.NavigateAsync(new Base.Popups.FilterPopupPage(new FilterViewModel(ResourceStrings.Filter, popupList)));
            }
        }

        Task applyPeriodSelectedResult(ItemModel selectedItem)
        {
            // The list is rebuilt at once, and the task is already completed when it is returned.
            _PeriodID = selectedItem.ItemID;
            PeriodName = Resx.ResourceStrings.Period + ": " + _PupilMarkData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID)?.ToName();
            FilterList();
            return Task.CompletedTask;
        }
    }
}

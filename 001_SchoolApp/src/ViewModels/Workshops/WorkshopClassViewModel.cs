/*
 * Shows the workshops of one class for a selected day. On first appearance it loads the teacher's
 * classes and restores the last chosen class from cache, falling back to the first class. It then
 * fetches workshop data for the Monday-based week around SelectedDate. Changing SelectedDate
 * reslices the stored week into Items, refetching only when the date leaves LastFilteredWeek.
 * Choosing another class in the picker refetches and caches the choice. Items is refilled in
 * place, and IsEmpty is set when the day has nothing to show.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.Workshops;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System.Collections.ObjectModel;

namespace SchoolApp.ViewModels.Workshops
{
    public class WorkshopClassViewModel : BasePageModel
    {
        private ObservableCollection<WorkshopClass> _Items;
        private DateTime _SelectedDate;

        public ObservableCollection<WorkshopClass> Items
        {
            get { return _Items; }
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }
        public DateTime SelectedDate
        {
            get { return _SelectedDate; }
            set
            {
                // Work runs only on a real change. selectedDateChanged goes first because it
                // compares the date against LastFilteredWeek, which changeSelectedDayList then
                // moves to the new date's week; in the reverse order the range check would always
                // pass and no refetch would start. Because selectedDateChanged is async void,
                // changeSelectedDayList may run on the old data before the fetch completes.
                var changed = _SelectedDate != value;
                _SelectedDate = value;
                RaisePropertyChanged(nameof(SelectedDate));
                if (changed)
                {
                    selectedDateChanged();
                    changeSelectedDayList();
                }
            }
        }

        /// <summary>
        /// Bounds of the week last requested or displayed; null until the first date is applied.
        /// </summary>
        protected Tuple<DateTime, DateTime> LastFilteredWeek { get; set; }
        /// <summary>
        /// The current class choice, also persisted through CacheManager.
        /// </summary>
        private SelectedFilter SelectedFilter;
        private List<ClassModel> classModels;
        /// <summary>
        /// Read once in Init from the session's school settings and used by GetFirstDate.
        /// </summary>
        private SchoolTimetableSettings TimetableSettings { get; set; }

        public override void Init(object initData)
        {
            Items = new ObservableCollection<WorkshopClass>();
            base.Init(initData);
            // ViewIsAppearing casts FilterModel back to ItemFilterPickerModel, so it must stay
            // this type.
            FilterModel = new ItemFilterPickerModel();
            TimetableSettings = ServiceHelper.GetService<ISession>().School.SchoolSettings.TimetableSettings;
            (CurrentPage as WorkshopClassPage)?.Init(this);
        }

        private WorkshopClassData _WorkshopClassData;
        private bool _IsInitialized;

        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Loads only on the first appearance. _IsInitialized is set even when no classes came
            // back, so later appearances do not retry.
            if(!_IsInitialized)
            {
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    SelectedFilter = await CacheManager.Instance.GetClassSelectedFilter();
                    var classes = await ServiceHelper.GetService<IClassService>().GetTeacherClasses();
                    if (classes != null && classes.Any())
                    {
                        classModels = classes;
                        var items = classModels.Select(x => new ItemModel() { ItemID = x.ID, ItemName = x.Name, FilterType = FilterType.None }).ToList();
                        // Keeps the cached class if it is still among the teacher's classes,
                        // otherwise takes the first. For example, cached ID 7 with classes 3 and 5
                        // gives 3.
                        var newSelectedItem = SelectedFilter != null && items.Any(x => x.ItemID == SelectedFilter.SelectedID) ? items.First(x => x.ItemID == SelectedFilter.SelectedID) : items[0];
                        SelectedFilter = new SelectedFilter() { SelectedID = newSelectedItem.ItemID, SelectedType = newSelectedItem.FilterType };
                        ((ItemFilterPickerModel)FilterModel).Init(items, newSelectedItem, LocalizationHelper.Class, LocalizationHelper.Classes, applySelection);
                        CacheManager.Instance.SetClassSelectedFilter(SelectedFilter);
                        // On this first set LastFilteredWeek is still null, so the setter starts
                        // no fetch and only empties the list; filterList below does the load.
                        SelectedDate = GetFirstDate();
                        await filterList();
                    }
                }
                _IsInitialized = true;
            }
          
           
        }

        private async Task applySelection(ItemModel item)
        {
            // Re-picking the current class does nothing; otherwise the new choice is fetched first
            // and then cached.
            if (SelectedFilter.SelectedType != item.FilterType || SelectedFilter.SelectedID != item.ItemID)
            {
                SelectedFilter = new SelectedFilter() { SelectedID = item.ItemID, SelectedType = item.FilterType };
                await filterList();
                CacheManager.Instance.SetClassSelectedFilter(SelectedFilter);
            }
        }

        private async Task filterList()
        {
            if (SelectedFilter != null)
            {
                var id = SelectedFilter.SelectedID;
                // The week is recorded before the request, so date changes within it do not
                // trigger another fetch.
                LastFilteredWeek = new Tuple<DateTime, DateTime>(SelectedDate.StartOfWeek(DayOfWeek.Monday), SelectedDate.EndOfWeek(DayOfWeek.Monday));

                // Results arrive through the callback; a non-null reply replaces the stored week
                // and redisplays the selected day.
                await ServiceHelper.GetService<IWorkshopService>().GetWorkshopClasses(id, LastFilteredWeek.Item1, LastFilteredWeek.Item2, (WorkshopClassData data) => 
                {
                    if (data != null)
                    {
                        _WorkshopClassData = data;
                        changeSelectedDayList();
                    }
                    else
                    {
                        // A null response clears the list and the previous
                        // _WorkshopClassData, and sets IsEmpty.
                        _WorkshopClassData = null;
                        IsEmpty = true;
                        if(Items == null)
                        {
                            Items = new ObservableCollection<WorkshopClass>();
                        }
                        else
                        {
                            Items.Clear();
                        }
                    }
                });
            }
        }

        private async void selectedDateChanged()
        {
           if(LastFilteredWeek != null)
            {
                // Only a date outside the stored week needs new data; a date inside it is handled
                // by changeSelectedDayList reslicing the cached week.
                if (SelectedDate < LastFilteredWeek.Item1 || SelectedDate > LastFilteredWeek.Item2)
                {
                    using (new BusyHelper(this, ResourceStrings.View_Loading))
                    {
                        await filterList();
                    }

                }
            }

        }

        protected void changeSelectedDayList()
        {
            if(_WorkshopClassData != null)
            {
                // Takes the first timetable whose Day falls on SelectedDate's calendar date; time
                // of day is ignored.
                var timetable = _WorkshopClassData.Timetables.FirstOrDefault(x => x.Day.Date == SelectedDate.Date);
                if (timetable != null)
                {
                    var model = timetable.Workshops.Select(x => new WorkshopClass()
                    {
                        WorkshopID = x.WorkshopID,
                        WorkshopName = x.WorkshopName,
                        StartTime = x.StartTime,
                        EndTime = x.EndTime,
                        Pupils = x.Pupils.Select(y => new WorkshopClassPupil()
                        {
                            ID = y.ID,
                            FullName = y.Name
                        }).ToList(),
                        Teachers = x.Teachers.Select(y => new WorkshopClassTeacher()
                        {
                            ID = y.ID,
                            FullName = y.Name
                        }).ToList(),
                    }).ToList();
                    if(Items == null)
                    {
                        Items = new ObservableCollection<WorkshopClass>(model);
                    }
                    else
                    {
                        // Refilling the existing collection keeps the same instance instead of
                        // replacing Items.
                        Items.Clear();
                        foreach (var item in model)
                        {
                            Items.Add(item);
                        }
                    }
                    IsEmpty = false;
                }
                else
                {
                    ProcessEmptyResponse();
                }
            }
            else
            {
                ProcessEmptyResponse();
            }
            // The week is reset to SelectedDate's week even when no data matched; this is what
            // lets the next out-of-week change be detected.
            LastFilteredWeek = new Tuple<DateTime, DateTime>(SelectedDate.StartOfWeek(DayOfWeek.Monday), SelectedDate.EndOfWeek(DayOfWeek.Monday));

        }

        protected DateTime GetFirstDate()
        {
            var dateTimeNow = DateTime.Now;
            // When today's DayOfWeek.ToInt() value is above the last timetable day from the
            // settings, the start date becomes the Monday seven days after this week's Monday.
            if (dateTimeNow.DayOfWeek.ToInt() > TimetableSettings.GetTimetableLastDay(dateTimeNow))
            {
                dateTimeNow = dateTimeNow.StartOfWeek(DayOfWeek.Monday).AddDays(7);
            }
            return dateTimeNow;
        }

        /// <summary>
        /// Shared empty state: creates or clears Items, then sets IsEmpty.
        /// </summary>
        private void ProcessEmptyResponse()
        {
            if(Items == null)
            {
                Items = new ObservableCollection<WorkshopClass>();
            }
            else
            {
                Items.Clear();
            }
            IsEmpty = true;
        }
    }
}

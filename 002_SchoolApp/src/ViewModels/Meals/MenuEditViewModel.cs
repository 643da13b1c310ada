/*
 * Edits the menu one school week at a time while showing one day of it. On appearing, it picks a
 * start date and loads meal groups and their types from a single call. It then fetches the week's
 * menu entries into NotFilteredItems, and FilteredItems is the subset for SelectedDate.
 * LastFilteredWeek records the Monday-based week last fetched, so a date change refetches only
 * when it leaves that week. Day navigation skips weekdays beyond the school's TimetableLastDay,
 * and saving sends every named entry of the loaded week.
 */
using Acr.UserDialogs;
using FreshMvvm;
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Meals
{
    public class MenuEditViewModel : BasePageModel
    {
        /// <summary>
        /// Holds every entry of the loaded week. Assigning it does not refilter;
        /// changeSelectedDayList has to run afterwards, as filterList does.
        /// </summary>
        private List<MenuEdit> _NotFilteredItems;
        public List<MenuEdit> NotFilteredItems
        {
            get => _NotFilteredItems;
            set
            {
                _NotFilteredItems = value;
                RaisePropertyChanged(nameof(NotFilteredItems));
            }
        }

        /// <summary>
        /// Setting the date starts reloading the week if the new date falls outside it, then filters
        /// to the new day. The reload filters again once the new week has arrived.
        /// </summary>
        private DateTime _SelectedDate;
        public DateTime SelectedDate
        {
            get => _SelectedDate;
            set
            {
                // The field is stored before selectedDateChanged runs, so the week check compares
                // the new value, not the old one.
                _SelectedDate = value;
                RaisePropertyChanged(nameof(SelectedDate));
                selectedDateChanged();
                changeSelectedDayList();
            }
        }
        private List<MenuEdit> _FilteredItems;
        public List<MenuEdit> FilteredItems
        {
            get => _FilteredItems;
            set
            {
                _FilteredItems = value;
                RaisePropertyChanged(nameof(FilteredItems));
            }
        }

        private List<MealGroup> _MealGroups;
        public List<MealGroup> MealGroups
        {
            get => _MealGroups;
            set
            {
                _MealGroups = value;
                RaisePropertyChanged(nameof(MealGroups));
            }
        }

        private List<MealGroupType> _MealGroupTypes;
        public List<MealGroupType> MealGroupTypes
        {
            get => _MealGroupTypes;
            set
            {
                _MealGroupTypes = value;
                RaisePropertyChanged(nameof(MealGroupTypes));
            }
        }

        private CultureInfo CurrentCultureInfo { get; set; }
        /// <summary>
        /// Start and end of the week last fetched. It stays null until the first filterList
        /// completes, which stops selectedDateChanged from fetching before ViewIsAppearing does.
        /// </summary>
        private Tuple<DateTime, DateTime> LastFilteredWeek { get; set; }
        /// <summary>
        /// Highest weekday number the timetable covers, compared against DatetimeHelper.ToInt of a
        /// DayOfWeek. It must be set before GetFirstDate or day navigation use it.
        /// </summary>
        private int TimetableLastDay { get; set; }
        /// <summary>
        /// Hooks for the view: OnGroupLoaded fires once MealGroups and MealGroupTypes are assigned,
        /// and OnItemsFiltered fires after every refilter.
        /// </summary>
        public Action OnGroupLoaded;
        public Action OnItemsFiltered;

        public ICommand PreviousDayCommand => new Command(OnPreviousDay);
        public ICommand NextDayCommand => new Command(OnNextDay);

        public override void Init(object initData)
        {
            base.Init(initData);
            CurrentCultureInfo = FreshIOC.Container.Resolve<ILocalizationService>().GetCurrentCultureInfo();
        }
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            using (UserDialogs.Instance.Loading("Завантаження", null, null, true, MaskType.Black))
            {
                // Read before SelectedDate is set, because GetFirstDate depends on it.
                TimetableLastDay = FreshIOC.Container.Resolve<ISession>().School.SchoolSettings.TimetableLastDay;
                // On the first appearance LastFilteredWeek is null, so this assignment triggers no
                // fetch; the explicit filterList call below loads the week.
                SelectedDate = GetFirstDate();
                var apiCall = await FreshIOC.Container.Resolve<IMealService>().GetMealGroupWithTypes();
                // Each row pairs a group with one of its types, so rows are grouped by MealGroupID
                // to get one entry per group, named from the first row.
                MealGroups = apiCall.Content?.GroupBy(x => x.MealGroupID).Select(x => new MealGroup
                {
                    Id = x.Key,
                    Name = x.First().MealGroupName
                }).ToList();
                MealGroupTypes = apiCall.Content?.Select(x => new MealGroupType
                {
                    Id = x.MealGroupTypeID,
                    Name = x.MealGroupTypeName,
                    MealGroupId = x.MealGroupID
                }).ToList();
                OnGroupLoaded?.Invoke();


                await filterList();
            }
        }
        private async void selectedDateChanged()
        {
            if (LastFilteredWeek != null)
            {
                // A refetch happens only when the new date lies outside the loaded week, for
                // example when moving from Friday to the following Monday.
                if (SelectedDate < LastFilteredWeek.Item1 || SelectedDate > LastFilteredWeek.Item2)
                {
                    IsBusy = true;
                    // Fetches the week without blocking the calling thread; filterList refilters
                    // when the data arrives.
                    try
                    {
                        await filterList();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
            }
        }
        private async Task filterList()
        {
            // The date is captured so that the request and the week range stored afterwards agree,
            // even if SelectedDate changes during the await.
            var date = SelectedDate;
            var apiCall = await FreshIOC.Container.Resolve<IMealService>().GetMenuForEdit(date);
            NotFilteredItems = apiCall.Content?.Select(x => new MenuEdit
            {
                MealGroupId = x.MenuGroupID,
                Name = x.Name,
                Date = x.Date,
                MealGroupTimeId = x.MenuGroupTimeID,
                MealGroupTypeId = x.MenuGroupTypeID
            }).ToList();
            changeSelectedDayList();
            // Set only after filtering, from the captured date, with Monday as the first day of
            // the week.
            LastFilteredWeek = new Tuple<DateTime, DateTime>(DatetimeHelper.StartOfWeek(date, DayOfWeek.Monday), DatetimeHelper.EndOfWeek(date, DayOfWeek.Monday));
        }
        private void changeSelectedDayList()
        {
            // Only the date parts are compared, so the time of day on SelectedDate (DateTime.Now
            // keeps it) or on entries does not matter.
            FilteredItems = NotFilteredItems?.Where(x => x.Date.Date == SelectedDate.Date).ToList();
            OnItemsFiltered?.Invoke();
        }
        private void OnPreviousDay()
        {
            var newDate = SelectedDate;
            // Walks back at most seven days and stops at the first day whose weekday number is
            // within TimetableLastDay. If none qualifies, SelectedDate stays unchanged.
            for (int i = 0; i < 7; i++)
            {
                newDate = newDate.Date.AddDays(-1);
                if (DatetimeHelper.ToInt(newDate.DayOfWeek) <= TimetableLastDay)
                {
                    SelectedDate = newDate;
                    return;
                }
            }
        }
        private void OnNextDay()
        {
            var newDate = SelectedDate;
            // Same rule as OnPreviousDay, walking forward at most seven days.
            for (int i = 0; i < 7; i++)
            {
                newDate = newDate.Date.AddDays(1);
                if (DatetimeHelper.ToInt(newDate.DayOfWeek) <= TimetableLastDay)
                {
                    SelectedDate = newDate;
                    return;
                }
            }
        }
        private DateTime GetFirstDate()
        {
            DateTime date = DateTime.Now;
            // If today is past the last timetable day, the start date becomes the Monday of next
            // week (StartOfWeek plus 7 days). Otherwise it keeps the current date and time.
            if (DatetimeHelper.ToInt(date.DayOfWeek) > TimetableLastDay)
            {
                date = DatetimeHelper.StartOfWeek(date, DayOfWeek.Monday).AddDays(7);
            }
            return date;
        }
        protected override async void OnSave()
        {
            using (UserDialogs.Instance.Loading("Збереження", null, null, true, MaskType.Black))
            {
                // Returning inside the using block still disposes the loading overlay.
                if (NotFilteredItems == null)
                    return;
                // Entries with blank names are dropped, so clearing a name leaves it out of the
                // list. The whole loaded week is sent, not just the visible day.
                var items = NotFilteredItems.Where(x => !string.IsNullOrWhiteSpace(x.Name)).Select(x => new MenuEditModel
                {
                    Date = x.Date,
                    Name = x.Name,
                    MenuGroupID = x.MealGroupId,
                    MenuGroupTimeID = x.MealGroupTimeId,
                    MenuGroupTypeID = x.MealGroupTypeId
                }).ToList();
                await FreshIOC.Container.Resolve<IMealService>().SaveMenuEdit(items, SelectedDate);
            }
        }
    }
}

/*
 * Shows one week of meal selections for the chosen filter, which is a pupil, a class or the
 * signed-in user, and lets the user step between weeks inside the school's menu period. Pupil
 * changes load the meal groups and then call filterList, which fetches the week from the meal
 * service and rebuilds Items day by day. SelectedDate is clamped by limitDate, and it refetches
 * only when the new date leaves the last fetched Monday-to-Sunday range. PreviouslySelectedDate is
 * set before a page is pushed and read once by GetFirstDate, so the same date comes back when the
 * pupil is fetched again.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Meals;
using SchoolApp.Pages.Menu;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Menu;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SchoolApp.ViewModels.Meals
{
    public class MenuPupilOverviewViewModel : BasePupilPageModel
    {
        /// <summary>
        /// Passed to every menu fetch and cleared once a response carries a menu period, so the
        /// period is asked for only until one has arrived.
        /// </summary>
        private bool fetchTimeLimit = true;

        private ObservableCollection<MenuPupilOverview> _Items;
        private MenuPupilOverview _SelectedItem;
        private DateTime _SelectedDate;
        private bool _MinLimit;
        private bool _MaxLimit;
        private List<MealGroup> _MealGroups;
        /// <summary>
        /// Bounds of the week last passed to filterList; selectedDateChanged compares SelectedDate
        /// against them to decide whether to refetch.
        /// </summary>
        private DateTime? _LastFilteredWeekStart;
        private DateTime? _LastFilteredWeekEnd;

        /// <summary>
        /// One-shot date to restore; GetFirstDate returns it and resets it to null.
        /// </summary>
        private DateTime? PreviouslySelectedDate = null;

        #region Properties
        /// <summary>
        /// Roles Student, StudentApprove and Parent get a list that depends on their edit rights;
        /// every other role can only filter by pupil.
        /// </summary>
        protected override List<FilterType> FetchTypes
        {
            get
            {
                if (UserGroup == UserGroupType.Student || UserGroup == UserGroupType.StudentApprove || UserGroup == UserGroupType.Parent)
                {
                    if (HasRight(Right.MenuEditParent))
                    {
                        return new List<FilterType>() { FilterType.Pupil, FilterType.Class, FilterType.CurrentUser };
                    }
                    else if(HasRight(Right.MenuEditStudent))
                    {
                        return new List<FilterType>() { FilterType.CurrentUser };
                    }
                    else
                    {
                        return new List<FilterType>() { FilterType.Pupil, FilterType.Class };
                    }
                }
                else
                {
                    return new List<FilterType>() { FilterType.Pupil };
                }
            }
        }

        public ObservableCollection<MenuPupilOverview> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged();
            }
        }

        public MenuPupilOverview SelectedItem
        {
            get => _SelectedItem;
            // Works as a tap trigger: a class row opens that class's day page, then the selection
            // is reset to null. The nested set with null stops at the null check, so it does not
            // recurse further.
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged();

                if (SelectedItem != null)
                {
                    if (SelectedItem != null && SelectedFilter.SelectedType == FilterType.Class)
                    {
                        // Stored so that when the user comes back, GetFirstDate shows the week
                        // they left instead of the default date.
                        PreviouslySelectedDate = SelectedDate;
                        PushPageModel<MenuClassDayOverviewViewModel, MenuClassDayOverviewPage>(new MenuClassDayInitData() { ClassID = SelectedFilter.SelectedID, Date = SelectedItem.Date });
                    }

                    SelectedItem = null;
                }
            }
        }

        public DateTime SelectedDate
        {
            get => _SelectedDate;
            // The comparison uses the raw value, but the clamped value is what gets stored. For
            // example, with a period ending 30 June, setting 5 July stores 30 June and sets
            // MaxLimit.
            set
            {
                if (value != _SelectedDate)
                {
                    value = limitDate(value);
                    _SelectedDate = value;
                    RaisePropertyChanged();

                    // Runs only after the backing field and the limit flags are updated, because
                    // the refetch reads SelectedDate.
                    selectedDateChanged();
                }
            }
        }


        public bool MinLimit
        {
            get => _MinLimit;
            set
            {
                _MinLimit = value;
                RaisePropertyChanged();
            }
        }

        public bool MaxLimit
        {
            get => _MaxLimit;
            set
            {
                _MaxLimit = value;
                RaisePropertyChanged();
            }
        }

        public List<MealGroup> MealGroups
        {
            get => _MealGroups;
            set
            {
                _MealGroups = value;
                RaisePropertyChanged();
            }
        }

        public DateTime? LastFilteredWeekStart
        {
            get => _LastFilteredWeekStart;
            set
            {
                _LastFilteredWeekStart = value;
                RaisePropertyChanged();
            }
        }

        public DateTime? LastFilteredWeekEnd
        {
            get => _LastFilteredWeekEnd;
            set
            {
                _LastFilteredWeekEnd = value;
                RaisePropertyChanged();
            }
        }

        private System.Globalization.CultureInfo CurrentCultureInfo { get; set; }

        private SchoolTimetableSettings TimetableSettings { get; set; }

        private Tuple<DateTime, DateTime> MenuPeriod { get; set; }

        private bool ShowCatalog { get; set; } = false;

        #endregion

        #region Commands

        /// <summary>
        /// A new Command is built on each read; it carries no state, so each instance behaves the
        /// same.
        /// </summary>
        public ICommand PreviousDayCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(OnPreviousDay);
            }
        }

        public ICommand NextDayCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(OnNextDay);
            }
        }

        #endregion

        /// <summary>
        /// Items is created before base initialization, so filterList can later clear and refill
        /// the same collection. MenuPeriod starts from the session value and is replaced once the
        /// server sends one.
        /// </summary>
        public override void Init(object initData)
        {
            Items = new ObservableCollection<MenuPupilOverview>();

            base.Init(initData);

            CurrentCultureInfo = ServiceHelper.GetService<ILocalizationService>().GetCurrentCultureInfo();
            MenuPeriod = ServiceHelper.GetService<ISession>().School.MenuPeriod;
            ShowCatalog = false;
        }

        /// <summary>
        /// TimetableSettings must be loaded before SelectedDate is set, because GetFirstDate and
        /// filterList both read it.
        /// </summary>
        protected override Task onPupilFetched()
        {
            ISession session = ServiceHelper.GetService<ISession>();
            TimetableSettings = session.School.SchoolSettings.TimetableSettings;

            SelectedDate = GetFirstDate();

            return Task.CompletedTask;
        }

        /// <summary>
        /// When payment is required, the list is cleared on later changes and nothing is fetched.
        /// Otherwise the meal groups are loaded first, because filterList builds nothing while
        /// MealGroups is null.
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

                // Only the pupil filter sends its ID; the current-user and class cases send 0
                // here.
                var pupilId = SelectedFilter.SelectedType == FilterType.Pupil ? SelectedFilter.SelectedID : 0;

                var groupSimples = await ServiceHelper.GetService<IMealService>().GetPupilMealGroupWithTypes(pupilId);
                if (groupSimples != null)
                {
                    // The service returns one row per group and type. Grouping by MealGroupID
                    // keeps each group once and takes its name and one-time payment from the
                    // group's first row. If the service returns null, the previous MealGroups stay
                    // in place.
                    MealGroups = groupSimples
                      .GroupBy(x => x.MealGroupID)
                      .Select(x => new MealGroup
                      {
                          Id = x.Key,
                          Name = x.First().MealGroupName,
                          OneTimePayment = x.First().OneTimePayment
                      }).ToList();
                }

                await filterList(initial);
            }
        }

        /// <summary>
        /// Sets the boundary flags and clamps the value in one pass. A date equal to a bound counts
        /// as at the limit, so the flags can disable further navigation in that direction.
        /// </summary>
        private DateTime limitDate(DateTime value)
        {
            MinLimit = value <= MenuPeriod.Item1;
            MaxLimit = value >= MenuPeriod.Item2;

            if (value <= MenuPeriod.Item1)
            {
                return MenuPeriod.Item1;
            }

            if (value >= MenuPeriod.Item2)
            {
                return MenuPeriod.Item2;
            }

            return value;
        }

        #region Methods

        public async void OnMenuEdit()
        {
            // Stops with a connection message when offline, before any state is changed.
            if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnMenuEdit"))
            {
                PreviouslySelectedDate = SelectedDate;
                // Opens the edit page on the week that was last fetched, falling back to the
                // selected date when nothing has been fetched yet.
                await PushPageModel<MenuPupilEditViewModel, MenuPupilEditPage>(new MenuPupilEditInitData() { SelectedWeekDate = LastFilteredWeekStart ?? SelectedDate, ShowCatalog = ShowCatalog });
            }
        }

        public async Task OpenMenuEdit(DateTime day)
        {
            if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnMenuEdit"))
            {
                PreviouslySelectedDate = day;
                // Unlike OnMenuEdit, this both selects the given day and opens its week.
                await PushPageModel<MenuPupilEditViewModel, MenuPupilEditPage>(new MenuPupilEditInitData() { SelectedWeekDate = day, DateToSelect = day, ShowCatalog = ShowCatalog });
            }
        }

        private async void selectedDateChanged()
        {
            // Refetches only when both bounds are known and the date falls outside them. Moving
            // within the shown week leaves Items as it is.
            if (LastFilteredWeekStart != null && LastFilteredWeekEnd != null && (this.SelectedDate < LastFilteredWeekStart || this.SelectedDate > LastFilteredWeekEnd))
            {
                using (new BusyHelper(this, ResourceStrings.Downloading))
                {
                    await filterList(false);
                }
            }
        }

        private async Task filterList(bool initial)
        {
            // Pupil and current-user filters use the editable per-pupil data, where each entry has
            // IsSelected, Amount and Price. Every other filter type falls to the class summary,
            // which uses Count.
            if (SelectedFilter.SelectedType == FilterType.Pupil || SelectedFilter.SelectedType == FilterType.CurrentUser)
            {
                var pupilId = SelectedFilter.SelectedType == FilterType.Pupil ? SelectedFilter.SelectedID : 0;
                await ServiceHelper.GetService<IMealService>().GetMenuPupilForEdit(pupilId, SelectedDate, fetchTimeLimit, (menuList) =>
                {
                    // The callback updates all state: catalog flag, menu period, top commands,
                    // Items and IsEmpty.
                    ShowCatalog = menuList?.ShowCatalog ?? false;

                    if (menuList?.MenuPeriod != null)
                    {
                        fetchTimeLimit = false;
                        MenuPeriod = menuList?.MenuPeriod;
                        ServiceHelper.GetService<ISession>().School.MenuPeriod = MenuPeriod;
                        // Re-clamping against the new period can change SelectedDate. That goes
                        // through the setter, which may start another fetch if the clamped date
                        // falls in a different week.
                        SelectedDate = limitDate(SelectedDate);
                    }

                    // Edit and statistics buttons appear only for teachers or support workers
                    // viewing a pupil with the teacher edit right, or for students viewing
                    // themselves with the parent edit right. Every other case gets an empty
                    // command list.
                    if (SelectedFilter.SelectedType == FilterType.Pupil && HasRight(Right.MenuEditTeacher) && (UserGroup == UserGroupType.Teacher || UserGroup == UserGroupType.SupportWorker))
                    {
                        TopMenuCommands = new List<TopMenuCommand>()
                        {
                            new TopMenuCommand("\uF303", new Command(OnMenuEdit)),
                            new TopMenuCommand("\uF080", new Command(OnMenuStatistics))
                        };
                    }
                    else if(SelectedFilter.SelectedType == FilterType.CurrentUser && HasRight(Right.MenuEditParent) && (UserGroup == UserGroupType.Student || UserGroup == UserGroupType.StudentApprove))
                    {
                        TopMenuCommands = new List<TopMenuCommand>()
                        {
                            new TopMenuCommand("\uF303", new Command(OnMenuEdit)),
                            new TopMenuCommand("\uF080", new Command(OnMenuStatistics))
                        };
                    }
                    else
                    {
                        TopMenuCommands = new List<TopMenuCommand>();
                    }

                    // Nothing is built while meal groups are unknown. On a later call the list is
                    // cleared so a stale week is not shown, while on the initial call Items is
                    // left untouched.
                    if (menuList?.MenuPupilModels != null && MealGroups != null)
                    {
                        var models = new List<MenuPupilOverview>();

                        // The loop walks Monday through the end of the same week. Days whose
                        // weekday comes after the timetable's last day for that date are skipped.
                        var day = SelectedDate.StartOfWeek(DayOfWeek.Monday);
                        while (day <= SelectedDate.EndOfWeek(DayOfWeek.Monday))
                        {
                            if (day.DayOfWeek.ToInt() <= TimetableSettings.GetTimetableLastDay(day))
                            {
                                var model = new MenuPupilOverview
                                {
                                    DateString = day.ToString("dddd d MMMM"),
                                    MenuGroupList = MealGroups.Select(x => new MenuGroup()
                                    {
                                        GroupName = x.Name,
                                        SelectedItems = menuList.MenuPupilModels.Where(m => m.MenuGroupID == x.Id && day.Date == m.Date.Date && m.IsSelected).Select(m =>
                                        {
                                            var item = new MenuGroupValue();
                                            // A meal chosen twice shows as "Soup [*2]"; a weight
                                            // of "250" then adds ", 250" plus the gram
                                            // abbreviation.
                                            string mealName = m.Name + (m.Amount > 1 ? $" [*{m.Amount}]" : "");

                                            if (m.MealDictionary != null)
                                            {
                                                mealName += !string.IsNullOrEmpty(m.MealDictionary.WeightValue) ? ", " + m.MealDictionary.WeightValue + ResourceStrings.GramAbbreviation : string.Empty;

                                                item.PhotoUrl = m.MealDictionary.Photo?.PreviewStorageURL;

                                                if (m.MealDictionary.Ingredients != null && m.MealDictionary.Ingredients.Any())
                                                {
                                                    // Allergens are kept in a separate string, so the
                                                    // view can style them apart from the other
                                                    // ingredients.
                                                    var sortedIngredients = m.MealDictionary.Ingredients.Where(c => !c.IsAllergen).Select(f => f.Name).ToList();
                                                    item.Ingredients = string.Join(", ", sortedIngredients);

                                                    var sortedAllergenIngredients = m.MealDictionary.Ingredients.Where(c => c.IsAllergen).Select(f => f.Name).ToList();
                                                    item.AllergenIngredients = string.Join(", ", sortedAllergenIngredients);

                                                    // When both lists exist, a trailing separator joins
                                                    // them. With rice and carrot plus the allergen milk,
                                                    // Ingredients becomes "rice, carrot, " and
                                                    // AllergenIngredients becomes "milk".
                                                    if (sortedIngredients.Any() && sortedAllergenIngredients.Any())
                                                    {
                                                        item.Ingredients += ", ";
                                                    }
                                                }

                                                item.AnyIngredients = !string.IsNullOrEmpty(item.Ingredients) || !string.IsNullOrEmpty(item.AllergenIngredients);

                                                if (!string.IsNullOrEmpty(m.MealDictionary.CaloricValue))
                                                {
                                                    item.AdditionalInfo = m.MealDictionary.CaloricValue + ResourceStrings.CaloricAbbreviation;
                                                }

                                                if (!string.IsNullOrEmpty(m.MealDictionary.Nutrients))
                                                {
                                                    item.AdditionalInfo += ", " + m.MealDictionary.Nutrients;
                                                }
                                            }

                                            item.Name = mealName;

                                            return item;
                                        }).ToList()
                                    }).ToList(),
                                    Date = day
                                };

                                // With prices shown, the day total is the sum of Amount times
                                // Price over that day's selected meals. For example, 2 × 3.5 + 1 ×
                                // 4 gives "11" followed by the currency, and a total of 0 shows
                                // nothing.
                                if (menuList.ShowPrice)
                                {
                                    var sum = menuList.MenuPupilModels.Where(m => day.Date == m.Date.Date && m.IsSelected).Sum(m => m.Amount * m.Price) ?? 0;
                                    model.PriceString = sum > 0 ? sum.ToString("0.##") + " " + menuList.Currency : string.Empty;
                                }
                                else if (MealGroups.Any(x => x.OneTimePayment > 0))
                                {
                                    var pay = 0;

                                    foreach (var menuGroup in menuList.MenuPupilModels.Where(m => day.Date == m.Date.Date && m.IsSelected).GroupBy(x => x.MenuGroupID))
                                    {
                                        pay += MealGroups.FirstOrDefault(x => x.Id == menuGroup.Key)?.OneTimePayment ?? 0;
                                    }

                                    model.PriceString = pay > 0 ? pay.ToString() + " " + menuList.Currency : "";
                                }
                                else
                                {
                                    model.PriceString = "";
                                }

                                // Groups without selections are dropped, and a day is listed only
                                // if some group is left, so days with no meals vanish from the
                                // list.
                                model.MenuGroupList.RemoveAll(x => !x.SelectedItems.Any());

                                if (model.MenuGroupList.Any(x => x.SelectedItems.Any()))
                                {
                                    models.Add(model);
                                }
                            }

                            day = day.AddDays(1);
                        }

                        // An existing collection is refilled in place, so a view bound to it keeps
                        // the same instance. A new collection is made only when none exists.
                        if (Items == null)
                        {
                            Items = new ObservableCollection<MenuPupilOverview>(models);
                        }
                        else
                        {
                            Items.Clear();
                            foreach (var model in models)
                            {
                                Items.Add(model);
                            }
                        }
                    }
                    else if (!initial)
                    {
                        Items?.Clear();
                    }

                    // Computed from Items after either path, so an unchanged list on the initial
                    // call still sets the empty state correctly.
                    IsEmpty = !(Items?.Any() ?? false);
                });
            }
            else
            {
                await ServiceHelper.GetService<IMealService>().GetMenuPupilOverview(SelectedFilter.SelectedID, SelectedDate, fetchTimeLimit, (menuList) =>
                {
                    // The class overview never shows edit or statistics commands.
                    TopMenuCommands = new List<TopMenuCommand>();

                    if (menuList != null && MealGroups != null)
                    {
                        // The menu period is taken from the first entry of the class list, and
                        // only when the list itself is not null.
                        if (menuList?.FirstOrDefault()?.MenuPeriod != null)
                        {
                            fetchTimeLimit = false;
                            MenuPeriod = menuList?.FirstOrDefault()?.MenuPeriod;
                            ServiceHelper.GetService<ISession>().School.MenuPeriod = MenuPeriod;
                            SelectedDate = limitDate(SelectedDate);
                        }

                        var models = new List<MenuPupilOverview>();

                        var day = SelectedDate.StartOfWeek(DayOfWeek.Monday);
                        while (day <= SelectedDate.EndOfWeek(DayOfWeek.Monday))
                        {
                            if (day.DayOfWeek.ToInt() <= TimetableSettings.GetTimetableLastDay(day))
                            {
                                var model = new MenuPupilOverview
                                {
                                    DateString = day.ToString("dddd d MMMM"),
                                    MenuGroupList = MealGroups.Select(x => new MenuGroup()
                                    {
                                        GroupName = x.Name,
                                        SelectedItems = menuList?.Where(m => m.MenuGroupID == x.Id && day.Date == m.Date.Date && m.Count > 0).Select(m => new MenuGroupValue()
                                        {
                                            Name = m.Name,
                                            Count = m.Count
                                        }).ToList() ?? new List<MenuGroupValue>()
                                    }).ToList(),
                                    Date = day
                                };

                                model.MenuGroupList.RemoveAll(x => !x.SelectedItems.Any());

                                if (model.MenuGroupList.Any(x => x.SelectedItems.Any(s => s.Count > 0)))
                                {
                                    models.Add(model);
                                }
                            }

                            day = day.AddDays(1);
                        }

                        if (Items == null)
                        {
                            Items = new ObservableCollection<MenuPupilOverview>(models);
                        }
                        else
                        {
                            Items.Clear();
                            foreach (var model in models)
                            {
                                Items.Add(model);
                            }
                        }
                    }

                    IsEmpty = !(Items?.Any() ?? false);
                });
            }

            // Recorded after the service call returns and based on the current SelectedDate, which
            // the callback may have clamped.
            LastFilteredWeekStart = SelectedDate.StartOfWeek(DayOfWeek.Monday);
            LastFilteredWeekEnd = SelectedDate.EndOfWeek(DayOfWeek.Monday);
        }

        /// <summary>
        /// On the first fetch this gives a default date; after returning from a pushed page it
        /// restores the remembered date once.
        /// </summary>
        private DateTime GetFirstDate()
        {
            if (PreviouslySelectedDate.HasValue)
            {
                var date = PreviouslySelectedDate.Value;
                PreviouslySelectedDate = null;
                return date;
            }

            // Asks the shared helper for the first editable menu day from today, using a 15:00
            // time and the timetable's last day and work days.
            var selectedDate = Shared.Extensions.DatetimeHelper.GetMenuFirstEditableDay(DateTime.Today, new TimeSpan(15, 0, 0), true, true, TimetableSettings.TimetableLastDay, TimetableSettings.WorkDays);
            if (selectedDate.DayOfWeek.ToInt() > TimetableSettings.GetTimetableLastDay(selectedDate))
            {
                // A date past the last timetable day moves to next week's Monday. For example, a
                // Saturday with Friday as the last day becomes the following Monday.
                selectedDate = selectedDate.StartOfWeek(DayOfWeek.Monday).AddDays(7);
            }

            return selectedDate;
        }

        private void OnPreviousDay()
        {
            // Steps back a whole week. The check skips the step when the date is exactly
            // DateTime.MinValue, where AddDays would throw; the setter then clamps the result into
            // the menu period.
            if (SelectedDate != DateTime.MinValue)
            {
                SelectedDate = SelectedDate.AddDays(-7);
            }
        }

        private void OnNextDay()
        {
            // Steps forward a whole week, skipped at exactly DateTime.MaxValue. The result is
            // clamped by the SelectedDate setter.
            if (SelectedDate != DateTime.MaxValue)
            {
                SelectedDate = SelectedDate.AddDays(7);
            }
        }

        private async void OnMenuStatistics()
        {
            // Statistics are built for the filter's current ID, and the view model is initialized
            // before the popup opens.
            if (SelectedFilter != null)
            {
                var viewModel = new MenuStatisticsViewModel(SelectedFilter.SelectedID);
                await viewModel.Init();
                await PopupPageNavigation.NavigateAsync(new MenuStatisticsPopupPage(viewModel));
            }
        }

        #endregion
    }
}

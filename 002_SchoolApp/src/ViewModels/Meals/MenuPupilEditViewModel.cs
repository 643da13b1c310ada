/*
 * Backs a page for editing a pupil's meal menu one day at a time. On appearing it loads meal
 * groups and the class and pupil list, picks a starting class or pupil, and calls filterList.
 * filterList fetches the menu for SelectedClassPupilId and SelectedDate into NotFilteredItems and
 * records the surrounding week in LastFilteredWeek. changeSelectedDayList then narrows that list
 * to FilteredItems for the shown day. Changing SelectedDate reloads only when the date leaves that
 * week, and the day commands ask about unsaved edits before crossing a week boundary. Edits to
 * loaded items raise IsSaveEnabled through their OnChanged callbacks, and Save sends the selected
 * items back.
 */
using FreshMvvm;
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Meals
{
    public class MenuPupilEditViewModel : BasePageModel
    {
        /// <summary>
        /// Every entry from the last menu load; FilteredItems is cut from it by date, and Save
        /// reads the selected entries from it.
        /// </summary>
        private List<MenuPupilEdit> _NotFilteredItems;
        private DateTime _SelectedDate;
        private List<MenuPupilEdit> _FilteredItems;
        private List<MealGroup> _MealGroups;
        private List<MealGroupType> _MealGroupTypes;

        /// <summary>
        /// Decides whether filterList loads a menu (Pupil) or clears the list (Class), and whether
        /// Save sends anything.
        /// </summary>
        private GroupFilterType SelectedViewType;
        private List<GroupFilterModel> ClassPupils;
        /// <summary>
        /// Holds a class GroupId in class view and a pupil ItemId in pupil view, so it is only
        /// meaningful together with SelectedViewType; filterList and Save pass it to the meal
        /// service.
        /// </summary>
        private int SelectedClassPupilId;

        /// <summary>
        /// Invoked once MealGroups and MealGroupTypes are set, while OnItemsFiltered is invoked
        /// after each day filter, letting listeners react to either.
        /// </summary>
        public Action OnGroupLoaded;
        public Action OnItemsFiltered;
        /// <summary>
        /// Earliest editable date from the last pupil-view load; filterList uses it to set
        /// IsEditable and to move SelectedDate forward.
        /// </summary>
        private DateTime MenuFirstEditableDay;

        public List<MenuPupilEdit> NotFilteredItems
        {
            get { return _NotFilteredItems; }
            set
            {
                _NotFilteredItems = value;
                RaisePropertyChanged("NotFilteredItems");
            }
        }

        public DateTime SelectedDate
        {
            get { return _SelectedDate; }
            set
            {
                _SelectedDate = value;
                RaisePropertyChanged("SelectedDate");
                // selectedDateChanged may start a week reload and returns at its first await, so
                // changeSelectedDayList here first filters the old week's items; for a date in
                // another week that gives an empty day until the reload filters again.
                selectedDateChanged();
                changeSelectedDayList();
            }
        }

        public List<MenuPupilEdit> FilteredItems
        {
            get { return _FilteredItems; }
            set
            {
                _FilteredItems = value;
                RaisePropertyChanged("FilteredItems");
            }
        }

        public List<MealGroup> MealGroups
        {
            get { return _MealGroups; }
            set
            {
                _MealGroups = value;
                RaisePropertyChanged("MealGroups");
            }
        }

        public List<MealGroupType> MealGroupTypes
        {
            get { return _MealGroupTypes; }
            set
            {
                _MealGroupTypes = value;
                RaisePropertyChanged("MealGroupTypes");
            }
        }

        private CultureInfo CurrentCultureInfo { get; set; }
        /// <summary>
        /// Bounds of the week around SelectedDate at the last filterList, from the Monday-based
        /// week helpers; null until the first load, which turns off the week checks in
        /// selectedDateChanged and the day commands.
        /// </summary>
        private Tuple<DateTime, DateTime> LastFilteredWeek { get; set; }
        /// <summary>
        /// Upper limit on DayOfWeek.ToInt() for days that the day commands and GetFirstDate accept,
        /// taken from the school settings in the session.
        /// </summary>
        private int TimetableLastDay { get; set; }
        private MenuPupilEditInitData InitData { get; set; }

        public ICommand PreviousDayCommand => new Command(OnPreviousDay);
        public ICommand NextDayCommand => new Command(OnNextDay);

        public override void Init(object initData)
        {
            base.Init(initData);
            // A missing or other-typed argument leaves InitData null; the date then falls back to
            // GetFirstDate, and the later pupil lookup finds no match.
            InitData = initData as MenuPupilEditInitData;
            CurrentCultureInfo = FreshIOC.Container.Resolve<ILocalizationService>().GetCurrentCultureInfo();
            TimetableLastDay = FreshIOC.Container.Resolve<ISession>().School.SchoolSettings.TimetableLastDay;
            // TimetableLastDay must be set before this line because GetFirstDate reads it. Setting
            // SelectedDate here filters a null NotFilteredItems, so FilteredItems stays null until
            // ViewIsAppearing loads data.
            SelectedDate = InitData?.SelectedDate ?? GetFirstDate();
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            var progress = Acr.UserDialogs.UserDialogs.Instance.Loading("Завантаження");

            try
            {
                var groups = await FreshIOC.Container.Resolve<IMealService>().GetMealGroupWithTypes();

                // One MealGroup per distinct MealGroupID, named from its first row; for example,
                // rows (group 1, type A) and (group 1, type B) give one group here and two types
                // below.
                MealGroups = groups.Content.GroupBy(x => x.MealGroupID).Select(x => new MealGroup
                {
                    Id = x.Key,
                    Name = x.First().MealGroupName
                }).ToList();

                // Every row becomes a type and keeps its group id, so types can be matched to
                // their groups.
                MealGroupTypes = groups.Content.Select(x => new MealGroupType
                {
                    Id = x.MealGroupTypeID,
                    Name = x.MealGroupTypeName,
                    MealGroupId = x.MealGroupID
                }).ToList();
                OnGroupLoaded?.Invoke();

                var classPupils = await FreshIOC.Container.Resolve<IPupilService>().GetAllByClass(false);

                // A null response or Content leaves ClassPupils null, which skips the selection
                // block and makes filterList run with the current SelectedViewType and id.
                ClassPupils = classPupils?.Content?.Select(x => new GroupFilterModel
                {
                    GroupId = x.ClassID,
                    GroupType = x.Grade,
                    Name = x.Name,
                    GroupFilterItemModels = x.PupilList.Select(p => new GroupFilterItemModel
                    {
                        Name = p.LastName + " " + p.FirstName,
                        IsSelected = false,
                        ItemId = p.ID
                    }).ToList()
                }).ToList();
                
                if (ClassPupils != null && ClassPupils.Any())
                {
                    PageHeaderFilterList = ClassPupils.Select(x => new PageHeaderFilter
                    {
                        Id = x.GroupId,
                        Name = x.Name
                    }).Cast<IPageHeaderFilter>().ToList();

                    // Pupil users start in pupil view on a single pupil; all other users start in
                    // class view on the first class.
                    if (UserGroup == UserGroupType.Pupil)
                    {
                        // When InitData is null, the lifted comparison against null is false for
                        // every pupil, so the else branch picks the first pupil.
                        if (ClassPupils.Any(x => x.GroupFilterItemModels.Any(c => c.ItemId == InitData?.SelectedPupilID)))
                        {
                            PageHeaderFilterSelected = new PageHeaderFilter
                            {
                                Name = ClassPupils.SelectMany(x => x.GroupFilterItemModels).First(x => x.ItemId == InitData.SelectedPupilID).Name
                            };
                            SelectedClassPupilId = ClassPupils.SelectMany(x => x.GroupFilterItemModels).First(x => x.ItemId == InitData.SelectedPupilID).ItemId;
                            // ClassPupils is later handed to the selection popup, so the
                            // IsSelected flag set here is part of the state it receives.
                            ClassPupils.SelectMany(x => x.GroupFilterItemModels).First(x => x.ItemId == InitData.SelectedPupilID).IsSelected = true;
                        }
                        else
                        {
                            // Показує вибір першого Учня усього даного класу
                            PageHeaderFilterSelected = new PageHeaderFilter
                            {
                                Name = ClassPupils[0].GroupFilterItemModels[0].Name
                            };
                            SelectedClassPupilId = ClassPupils[0].GroupFilterItemModels[0].ItemId;

                            ClassPupils[0].GroupFilterItemModels[0].IsSelected = true;
                        }
                        SelectedViewType = GroupFilterType.Pupil;
                    }
                    else
                    {
                        PageHeaderFilterSelected = new PageHeaderFilter
                        {
                            Name = ClassPupils[0].Name
                        };
                        SelectedClassPupilId = ClassPupils[0].GroupId;
                        // SelectedClassPupilId now holds a class id, which is not sent anywhere
                        // because class view loads and saves nothing.
                        ClassPupils[0].IsSelected = true;
                        SelectedViewType = GroupFilterType.Class;
                    }
                }
                // Runs even when no classes were found, loading for whatever view type and id are
                // already set.
                await filterList();
            }
            finally
            {
                // The loading dialog closes whether or not a service call throws.
                progress?.Dispose();
            }
        }

        private async void selectedDateChanged()
        {
            if (LastFilteredWeek != null)
            {
                // Only a date outside the loaded week reloads; moves within the week reuse
                // NotFilteredItems and only re-filter by day.
                if (SelectedDate < LastFilteredWeek.Item1 || SelectedDate > LastFilteredWeek.Item2)
                {
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading("Завантаження"))
                    {
                        // The reload runs without blocking the calling thread, and filterList
                        // rebuilds the day list once the new week has loaded.
                        await filterList();
                    }
                }
            }
        }

        private async Task filterList()
        {
            if (SelectedViewType == GroupFilterType.Pupil)
            {
                // Only pupil view loads a menu. In class view NotFilteredItems is cleared and
                // MenuFirstEditableDay keeps whatever it held before.
                var menuList = (await FreshIOC.Container.Resolve<IMealService>().GetMenuPupilForEdit(SelectedClassPupilId, SelectedDate)).Content;

                // IsEditable marks entries dated on or after the response's first editable day;
                // with that day on a Wednesday, the Monday and Tuesday entries are read-only.
                NotFilteredItems = menuList?.MenuPupilModels?.Select(x => new MenuPupilEdit
                {
                    MealGroupId = x.MenuGroupID,
                    Name = x.Name,
                    Date = x.Date,
                    MealGroupTimeId = x.MenuGroupTimeID,
                    MealGroupTypeId = x.MenuGroupTypeID,
                    IsSelected = x.IsSelected,
                    IsEditable = x.Date >= menuList.MenuFirstEditableDay
                }).ToList() ?? new List<MenuPupilEdit>();
                // An empty Content leaves MenuFirstEditableDay at its default value.
                MenuFirstEditableDay = menuList?.MenuFirstEditableDay ?? default(DateTime);
                // OnChanged is attached only after the items are built, so building them never
                // enables saving; any later change turns IsSaveEnabled on.
                NotFilteredItems.ForEach(x =>
                {
                    x.TrackChanges = true;
                    x.OnChanged = () =>
                    {
                        IsSaveEnabled = true;
                    };
                });
            }
            else
            {
                NotFilteredItems = new List<MenuPupilEdit>();
            }

            // Recorded after every load in either view, and read later by selectedDateChanged and
            // the day commands.
            LastFilteredWeek = new Tuple<DateTime, DateTime>(SelectedDate.StartOfWeek(DayOfWeek.Monday), SelectedDate.EndOfWeek(DayOfWeek.Monday));

            // When the loaded week holds the first editable day and SelectedDate is earlier, the
            // date jumps there. Example: in a week whose Wednesday is the first editable day, a
            // Monday SelectedDate moves to that Wednesday. The setter stays inside
            // LastFilteredWeek, so no reload starts and it re-filters the day itself.
            if (LastFilteredWeek.Item1 <= MenuFirstEditableDay && MenuFirstEditableDay <= LastFilteredWeek.Item2 && SelectedDate < MenuFirstEditableDay)
            {
                SelectedDate = MenuFirstEditableDay;
            }
            else
            {
                // Otherwise the day list must be re-filtered here, because NotFilteredItems
                // changed after the setter last filtered.
                changeSelectedDayList();
            }

        }

        private void changeSelectedDayList()
        {
            // Compares dates only, so the time on SelectedDate or on an entry does not matter; a
            // null NotFilteredItems gives a null FilteredItems.
            FilteredItems = NotFilteredItems?.Where(x => x.Date.Date == SelectedDate.Date).ToList();
            OnItemsFiltered?.Invoke();
        }

        private void OnPreviousDay()
        {
            var currentDate = SelectedDate;

            // Steps back at most seven days, skipping days whose ToInt value exceeds
            // TimetableLastDay; if none qualifies, the date stays unchanged.
            for (var i = 0; i < 7; i++)
            {
                currentDate = currentDate.Date.AddDays(-1);

                if (currentDate.DayOfWeek.ToInt() <= TimetableLastDay)
                {
                    // Leaving the loaded week replaces NotFilteredItems, so the user is asked
                    // about unsaved edits first.
                    if (IsSaveEnabled && LastFilteredWeek != null)
                    {
                        if (currentDate < LastFilteredWeek.Item1 || currentDate > LastFilteredWeek.Item2)
                        {
                            // The dialog runs later on the main thread while the command returns
                            // at once; the date changes only when that flow reaches the
                            // assignment.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                var isSave = await CoreMethods.DisplayAlert("Незбережені дані", "Ви маєте незбережені дані і переходите на інший тиждень. Що зробити з даними?",
                                    "Зберегти", "Не зберігати");
                                if (isSave)
                                {
                                    await Save();
                                    // IsSaveEnabled still set means Save did not succeed, so the
                                    // date stays put and the edits remain.
                                    if (IsSaveEnabled)
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    // Clearing the flag lets the move go ahead; the reload then
                                    // replaces the edited items.
                                    IsSaveEnabled = false;
                                }

                                SelectedDate = currentDate;
                            });

                            return;
                        }
                    }

                    SelectedDate = currentDate;
                    return;
                }
            }
        }

        /// <summary>
        /// Mirrors OnPreviousDay going forward, with the same day skipping, prompt and save
        /// handling.
        /// </summary>
        private void OnNextDay()
        {
            var currentDate = SelectedDate;

            for (var i = 0; i < 7; i++)
            {
                currentDate = currentDate.Date.AddDays(1);

                if (currentDate.DayOfWeek.ToInt() <= TimetableLastDay)
                {
                    if (IsSaveEnabled && LastFilteredWeek != null)
                    {
                        if (currentDate < LastFilteredWeek.Item1 || currentDate > LastFilteredWeek.Item2)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                var isSave = await CoreMethods.DisplayAlert("Незбережені дані", "Ви маєте незбережені дані і переходите на інший тиждень. Що зробити з даними?",
                                    "Зберегти", "Не зберігати");
                                if (isSave)
                                {
                                    await Save();
                                    if (IsSaveEnabled)
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    IsSaveEnabled = false;
                                }

                                SelectedDate = currentDate;
                            });

                            return;
                        }
                    }

                    SelectedDate = currentDate;
                    return;
                }
            }
        }

        private DateTime GetFirstDate()
        {
            var currentDate = DateTime.Now;
            // Past the last timetable day of the week, the start moves to the next week: the
            // Monday-based week start plus seven days.
            if (currentDate.DayOfWeek.ToInt() > TimetableLastDay)
            {
                currentDate = currentDate.StartOfWeek(DayOfWeek.Monday).AddDays(7);
            }
            return currentDate;
        }

        protected override async void OnSave()
        {
            await Save();
        }

        /// <summary>
        /// Sends only the selected items of the whole loaded week, not just the shown day. Nothing
        /// is saved in class view. A failed save leaves IsSaveEnabled set; after a successful one
        /// tracking is set up again, so later edits enable saving once more.
        /// </summary>
        private async Task Save()
        {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Збереження"))
            {
                if (SelectedViewType == GroupFilterType.Pupil)
                {
                    var saveItems = NotFilteredItems.Where(x => x.IsSelected).Select(x => new MenuEditModel
                    {
                        Date = x.Date,
                        Name = x.Name,
                        MenuGroupID = x.MealGroupId,
                        MenuGroupTimeID = x.MealGroupTimeId,
                        MenuGroupTypeID = x.MealGroupTypeId
                    }).ToList();

                    var result = await FreshIOC.Container.Resolve<IMealService>().SaveMenuPupilEdit(saveItems, SelectedClassPupilId, SelectedDate);
                    // A null result, a null Content or false keeps IsSaveEnabled set, which the
                    // day commands read as a failed save.
                    if (result?.Content != true)
                    {
                        return;
                    }

                    IsSaveEnabled = false;
                    NotFilteredItems.ForEach(x =>
                    {
                        x.TrackChanges = true;
                        x.OnChanged = () =>
                        {
                            IsSaveEnabled = true;
                        };
                    });
                }
            }
        }

        public async Task SelectPupils()
        {
            // IsBusy covers only pushing the popup; the chosen class or pupil comes back later
            // through applyClassPupils.
            IsBusy = true;

            var pop = new GroupSelectionPopupPage(new PupilSelectionViewModel(ClassPupils, applyClassPupils, false, "Класи/Учні", false, UserGroup != UserGroupType.Pupil));

            await Application.Current.MainPage.Navigation.PushPopupAsync(pop);

            IsBusy = false;
        }

        private async void applyClassPupils(List<GroupFilterModel> items)
        {
            IsBusy = true;

            // Only the first selected class and the first selected pupil count; any further
            // selections are ignored.
            var firstGroup = items.FirstOrDefault(x => x.IsSelected == true);
            if (firstGroup != null)
            {
                // Reloads only when the view type or id actually changes, so applying the same
                // choice again does nothing.
                if (SelectedViewType != GroupFilterType.Class || SelectedClassPupilId != firstGroup.GroupId)
                {
                    SelectedClassPupilId = firstGroup.GroupId;
                    SelectedViewType = GroupFilterType.Class;
                    PageHeaderFilterSelected = new PageHeaderFilter
                    {
                        Id = firstGroup.GroupId,
                        Name = firstGroup.Name
                    };
                    await filterList();
                }
            }

            // Checked after the class, so when both a class and a pupil are selected the pupil
            // wins and filterList runs twice: first clearing the list for the class, then loading
            // the pupil's menu.
            var firstPupil = items.SelectMany(x => x.GroupFilterItemModels).FirstOrDefault(x => x.IsSelected == true);
            if (firstPupil != null)
            {
                if (SelectedViewType != GroupFilterType.Pupil || SelectedClassPupilId != firstPupil.ItemId)
                {
                    SelectedClassPupilId = firstPupil.ItemId;
                    SelectedViewType = GroupFilterType.Pupil;
                    PageHeaderFilterSelected = new PageHeaderFilter
                    {
                        Id = firstPupil.ItemId,
                        Name = firstPupil.Name
                    };
                    await filterList();
                }
            }
            IsBusy = false;
        }
    }
}

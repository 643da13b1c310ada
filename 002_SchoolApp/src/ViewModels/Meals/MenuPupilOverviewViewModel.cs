/*
 * Shows one school week of meal menus, either as the choices of a single pupil or as the per-item
 * counts for a whole class. On each appearance the view model reads the school's last timetable
 * day, picks a start date, loads meal groups and the class/pupil tree, chooses a default selection
 * and then builds the week's list. Changing SelectedDate, by the week buttons or directly, reloads
 * only when the new date leaves the week loaded last, which is tracked by the two LastFilteredWeek
 * bounds. Edit and day-detail navigation store the current date so that the next appearance
 * returns to the same week.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels;
using SchoolApp.ViewModels.Menu;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Meals
{
    public class MenuPupilOverviewViewModel : BaseListPageModel<MenuPupilOverview>
    {
        // Fields
        private DateTime _SelectedDate;
        private List<MealGroup> _MealGroups;
        /// <summary>
        /// Start and end of the week that filterList built last; both stay null until the first
        /// load finishes, and until then date changes start no reload.
        /// </summary>
        private DateTime? _LastFilteredWeekStart;
        private DateTime? _LastFilteredWeekEnd;

        // Properties
        public DateTime SelectedDate
        {
            get => _SelectedDate;
            set
            {
                _SelectedDate = value;
                RaisePropertyChanged(nameof(this.SelectedDate));
                // Setting the date can start a reload, which runs without blocking the caller.
                selectedDateChanged();
            }
        }
        public List<MealGroup> MealGroups
        {
            get => _MealGroups;
            set
            {
                _MealGroups = value;
                RaisePropertyChanged(nameof(this.MealGroups));
            }
        }
        public DateTime? LastFilteredWeekStart
        {
            get => _LastFilteredWeekStart;
            set
            {
                _LastFilteredWeekStart = value;
                RaisePropertyChanged(nameof(this.LastFilteredWeekStart));
            }
        }
        public DateTime? LastFilteredWeekEnd
        {
            get => _LastFilteredWeekEnd;
            set
            {
                _LastFilteredWeekEnd = value;
                RaisePropertyChanged(nameof(this.LastFilteredWeekEnd));
            }
        }
        private CultureInfo CurrentCultureInfo { get; set; }
        private int TimetableLastDay { get; set; }
        /// <summary>
        /// One-shot date kept while another page is open; GetFirstDate returns it once and then
        /// clears it.
        /// </summary>
        private DateTime? PreviouslySelectedDate;
        private GroupFilterType SelectedViewType;
        private List<GroupFilterModel> ClassPupils;
        /// <summary>
        /// Holds a class id when SelectedViewType is Class and a pupil id when it is Pupil; 0 means
        /// nothing has been chosen yet.
        /// </summary>
        private int SelectedClassPupilId;


        // Methods
        public override void Init(object initData)
        {
            base.Init(initData);
            CurrentCultureInfo = FreshIOC.Container.Resolve<Base.Localization.ILocalizationService>().GetCurrentCultureInfo();
        }
        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            using (var loading = Acr.UserDialogs.UserDialogs.Instance.Loading("Завантаження", cancelText: null, onCancel: null, maskType: Acr.UserDialogs.MaskType.Black))
            {
                // Must be read before GetFirstDate and filterList, which both use it to drop days
                // after the school's last timetable day.
                TimetableLastDay = FreshIOC.Container.Resolve<ISession>().School.SchoolSettings.TimetableLastDay;
                // On a later appearance the week bounds are already set, so a restored date
                // outside the loaded week also starts a reload through the setter.
                this.SelectedDate = GetFirstDate();
                this.HasEditRight = this.HasRight(Right.EditMenu);

                var mealGroupRes = await FreshIOC.Container.Resolve<IMealService>().GetMealGroupWithTypes();
                if (mealGroupRes.Content != null)
                {
                    // Rows come per meal type, so they are grouped by MealGroupID and each group
                    // takes its name from its first row, e.g. rows (1,"A"),(1,"A"),(2,"B") give
                    // two groups.
                    this.MealGroups = mealGroupRes.Content.GroupBy(x => x.MealGroupID).Select(x => new MealGroup { Id = x.Key, Name = x.First().MealGroupName }).ToList();
                }
                else if (this.MealGroups == null)
                {
                    this.MealGroups = new List<MealGroup>();
                }

                var classPupilsRes = await FreshIOC.Container.Resolve<IPupilService>().GetAllByClass(false);
                if (classPupilsRes.Content != null)
                {
                    // Each class becomes a filter group and its pupils become items named
                    // "LastName FirstName", all unselected.
                    this.ClassPupils = classPupilsRes.Content.Select(x => new GroupFilterModel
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
                }

                if (ClassPupils != null && ClassPupils.Any())
                {
                    PageHeaderFilterList = ClassPupils.Select(x => new PageHeaderFilter { Id = x.GroupId, Name = x.Name }).ToList<IPageHeaderFilter>();
                    // A pupil account is expected to receive its own class first with itself as
                    // the first pupil. The view starts on that pupil rather than on the class.
                    // A selection made earlier is kept and marked again in the reloaded list.
                    if (this.SelectedClassPupilId != 0)
                    {
                        if (this.SelectedViewType == GroupFilterType.Class)
                            ClassPupils.Where(x => x.GroupId == SelectedClassPupilId).ToList().ForEach(x => x.IsSelected = true);
                        else
                            ClassPupils.SelectMany(x => x.GroupFilterItemModels).Where(p => p.ItemId == SelectedClassPupilId).ToList().ForEach(p => p.IsSelected = true);
                    }
                    else if (this.UserGroup == UserGroupType.Pupil)
                    {
                        PageHeaderFilterSelected = new PageHeaderFilter() { Name = ClassPupils[0].GroupFilterItemModels[0].Name };
                        SelectedClassPupilId = ClassPupils[0].GroupFilterItemModels[0].ItemId;
                        ClassPupils[0].GroupFilterItemModels[0].IsSelected = true;
                        SelectedViewType = GroupFilterType.Pupil;
                    }
                    else
                    {
                        PageHeaderFilterSelected = new PageHeaderFilter() { Name = ClassPupils[0].Name };
                        SelectedClassPupilId = ClassPupils[0].GroupId;
                        ClassPupils[0].IsSelected = true;
                        SelectedViewType = GroupFilterType.Class;
                    }
                }

                await filterList();

                if (this.HasEditRight)
                {
                    // Only users with the EditMenu right get the header command that opens the
                    // edit page.
                    this.PageHeaderCommandList = new List<PageHeaderCommand>()
                        { new PageHeaderCommand(imgSourceName: "Pencil.png", text: "Змінити меню", command: OnMenuEdit)};
                }
                else
                {
                    PageHeaderCommandList = null;
                }
            }
        }
        public ICommand PreviousDayCommand => new Command(OnPreviousDay);
        public ICommand NextDayCommand => new Command(OnNextDay);
        public void OnMenuEdit()
        {
            // Stored so that coming back from the edit page restores this date through
            // GetFirstDate.
            this.PreviouslySelectedDate = this.SelectedDate;
            this.CoreMethods.PushPageModel<MenuPupilEditViewModel>(new MenuPupilEditInitData
            {
                SelectedDate = LastFilteredWeekStart ?? SelectedDate,
                SelectedPupilID = this.SelectedClassPupilId
            });
        }
        private async void selectedDateChanged()
        {
            // A reload happens only when the date falls outside the loaded week, e.g. moving from
            // Tuesday to Thursday of the same week keeps the current Items.
            if (this.LastFilteredWeekStart != null && this.LastFilteredWeekEnd != null)
            {
                if (this.SelectedDate < this.LastFilteredWeekStart || this.SelectedDate > this.LastFilteredWeekEnd)
                {
                    using (var loading = Acr.UserDialogs.UserDialogs.Instance.Loading("Завантаження", cancelText: null, onCancel: null, maskType: Acr.UserDialogs.MaskType.Black))
                        await filterList();
                }
            }
        }
        /// <summary>
        /// Both branches walk the days of the selected week, build one entry per day with one group
        /// per meal group, and keep only days that have something to show; the pupil branch keeps
        /// menu items marked IsSelected, the class branch keeps items whose Count is above 0.
        /// </summary>
        private async Task filterList()
        {
            if (this.SelectedViewType == GroupFilterType.Pupil)
            {
                var result = await FreshIOC.Container.Resolve<IMealService>().GetMenuPupilForEdit(this.SelectedClassPupilId, this.SelectedDate);
                var menuList = result.Content;
                // When the response or its MenuPupilModels is null, Items keeps its previous
                // contents, but the week bounds below are still updated.
                if (menuList?.MenuPupilModels != null)
                {
                    List<MenuPupilOverview> overviewItems = new List<MenuPupilOverview>();
                    // Steps one day at a time from SelectedDate.StartOfWeek(Monday) to
                    // SelectedDate.EndOfWeek(Monday), both included.
                    for (DateTime date = SelectedDate.StartOfWeek(DayOfWeek.Monday); date <= SelectedDate.EndOfWeek(DayOfWeek.Monday); date = date.AddDays(1))
                    {
                        // Days whose ToInt value is above TimetableLastDay are skipped, e.g. with
                        // TimetableLastDay 5 any day mapped to 6 or 7 produces no entry.
                        if (date.DayOfWeek.ToInt() <= TimetableLastDay)
                        {
                            var item = new MenuPupilOverview()
                            {
                                DateString = date.ToString("dddd d MMMM"),
                                MenuGroupList = MealGroups.Select(x => new MenuGroup
                                {
                                    GroupName = x.Name,
                                    SelectedItems = menuList.MenuPupilModels.Where(m => (m.MenuGroupID == x.Id && date.Date == m.Date.Date) ? m.IsSelected : false)
                                    .Select(m => new MenuGroupValue { Name = m.Name })
                                    .ToList()
                                }).ToList(),
                                Date = date
                            };

                            // Groups with no chosen items are removed, so a day is added only if
                            // at least one group is left.
                            item.MenuGroupList.RemoveAll(x => !x.SelectedItems.Any());
                            if (item.MenuGroupList.Any(x => x.SelectedItems.Any()))
                                overviewItems.Add(item);
                        }
                    }

                    Items = overviewItems;
                }
            }
            else
            {
                // In class view the id passed is the class id, and the response lists each menu
                // item with a Count.
                var result = await FreshIOC.Container.Resolve<IMealService>().GetMenuPupilOverview(this.SelectedClassPupilId, this.SelectedDate);
                var menuList = result.Content;
                if (menuList != null)
                {
                    List<MenuPupilOverview> overviewItems = new List<MenuPupilOverview>();
                    for (DateTime date = SelectedDate.StartOfWeek(DayOfWeek.Monday); date <= SelectedDate.EndOfWeek(DayOfWeek.Monday); date = date.AddDays(1))
                    {
                        if (date.DayOfWeek.ToInt() <= TimetableLastDay)
                        {
                            var item = new MenuPupilOverview()
                            {
                                DateString = date.ToString("dddd d MMMM"),
                                MenuGroupList = MealGroups.Select(x => new MenuGroup
                                {
                                    GroupName = x.Name,
                                    SelectedItems = menuList?.Where(m => (m.MenuGroupID == x.Id && date.Date == m.Date.Date) ? m.Count > 0 : false)
                                        .Select(m => new MenuGroupValue { Name = m.Name, Count = m.Count })
                                        .ToList() ?? new List<MenuGroupValue>()
                                }).ToList(),
                                Date = date
                            };

                            item.MenuGroupList.RemoveAll(x => !x.SelectedItems.Any());
                            if (item.MenuGroupList.Any(x => x.SelectedItems.Any(s => s.Count > 0)))
                                overviewItems.Add(item);
                        }
                    }
                    Items = overviewItems;
                }
            }

            // Recorded after every load, even an empty one, so date changes inside this week do
            // not fetch it again.
            this.LastFilteredWeekStart = SelectedDate.StartOfWeek(DayOfWeek.Monday);
            this.LastFilteredWeekEnd = SelectedDate.EndOfWeek(DayOfWeek.Monday);
        }
        private DateTime GetFirstDate()
        {
            // A date saved before navigating away wins over the computed default, and it is
            // returned only once.
            if (PreviouslySelectedDate != null)
            {
                var tmpDate = PreviouslySelectedDate.Value;
                PreviouslySelectedDate = null;
                return tmpDate;
            }
            // Without a saved date the view starts on the first editable menu day from today.
            var menuStartDate = SchoolApp.Shared.Extensions.DatetimeHelper.GetMenuFirstEditableDay(DateTime.Today);
            if (menuStartDate.DayOfWeek.ToInt() > TimetableLastDay)
            {
                // If that day is past the last timetable day, the view moves to the start of the
                // following week, e.g. an editable day with ToInt 6 and TimetableLastDay 5 gives
                // next week's Monday.
                menuStartDate = menuStartDate.StartOfWeek(DayOfWeek.Monday).AddDays(7);//next week
            }
            return menuStartDate;
        }


        protected override void OnSelectedItemChanged(MenuPupilOverview item)
        {
            // Only class view opens a day detail; tapping a day in pupil view does nothing.
            if (item != null && this.SelectedViewType == GroupFilterType.Class)
            {
                this.PreviouslySelectedDate = this.SelectedDate;
                this.CoreMethods.PushPageModel<MenuClassDayOverviewViewModel>(new MenuClassDayInitData { ClassID = this.SelectedClassPupilId, Date = item.Date });
            }
        }
        public async Task SelectPupils()
        {
            this.IsBusy = true;

            // Pupil users may select several entries while other users are held to a single entry;
            // applyClassPupils receives the edited tree.
            var groupSelectionPopupPage = new GroupSelectionPopupPage(new PupilSelectionViewModel(
                this.ClassPupils, //filteredList
                applyClassPupils, //applyFilterAction
                false,  // isItemMultiSelect
                "Класи/Учні",
                showPupils: false,
                singleSelectItem: !(this.UserGroup == UserGroupType.Pupil)
                ));
            await Application.Current.MainPage.Navigation.PushPopupAsync(groupSelectionPopupPage, true);

            this.IsBusy = false;
        }
        /// <summary>
        /// Checks the first selected class and then the first selected pupil, and reloads only when
        /// that selection differs from the current one; if both are marked, the pupil selection is
        /// applied last and remains in effect.
        /// </summary>
        private async void applyClassPupils(List<GroupFilterModel> items)
        {
            IsBusy = true;
            var selectedClass = items.FirstOrDefault(x => x.IsSelected);
            if (selectedClass != null)
            {
                if (this.SelectedViewType != GroupFilterType.Class || this.SelectedClassPupilId != selectedClass.GroupId)
                {
                    this.SelectedClassPupilId = selectedClass.GroupId;
                    this.SelectedViewType = GroupFilterType.Class;
                    PageHeaderFilterSelected = new PageHeaderFilter() { Id = selectedClass.GroupId, Name = selectedClass.Name };
                    await this.filterList();
                }
            }
            var selectedPupil = items.SelectMany(x => x.GroupFilterItemModels).FirstOrDefault(x => x.IsSelected);
            if (selectedPupil != null)
            {
                if (this.SelectedViewType != GroupFilterType.Pupil || this.SelectedClassPupilId != selectedPupil.ItemId)
                {
                    this.SelectedClassPupilId = selectedPupil.ItemId;
                    this.SelectedViewType = GroupFilterType.Pupil;
                    PageHeaderFilterSelected = new PageHeaderFilter() { Id = selectedPupil.ItemId, Name = selectedPupil.Name };
                    await this.filterList();
                }
            }

            IsBusy = false;
        }
        private void OnPreviousDay()
        {
            // Moving seven days always leaves the loaded week, so the setter reloads the previous
            // week.
            this.SelectedDate = this.SelectedDate.AddDays(-7);
        }
        private void OnNextDay()
        {
            // Same as the previous-week step, seven days forward.
            this.SelectedDate = this.SelectedDate.AddDays(7);
        }
    }
}

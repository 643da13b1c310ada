/*
 * Shows, for one class and one day, the menu groups and which pupils are in each meal type. Init
 * reads the class and day from a MenuClassDayInitData and puts the formatted date in the filter
 * header. Each time the view appears, the menu service is asked for that day's overview, and its
 * callback rebuilds Items. While the rows are flattened, a meal group type name that repeats the
 * previous row's name is blanked, so only the first row of a run shows it. Init must run before
 * the view appears, since the download reads the fields Init sets.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.Menu
{
    internal class MenuClassDayOverviewViewModel : BasePageModel
    {
        #region Members

        /// <summary>
        /// Set only in Init and read by every download; together with ClassID it picks which day's
        /// overview is fetched.
        /// </summary>
        private DateTime Date;
        private int      ClassID;

        #endregion Members

        #region Properties

        private ObservableCollection<MenuDayGroup> _Items;

        /// <summary>
        /// Replaced as a whole rather than edited, so the setter's change notification is what
        /// refreshes the bound list.
        /// </summary>
        public ObservableCollection<MenuDayGroup> Items
        {
            get => this._Items;
            set
            {
                this._Items = value;
                this.RaisePropertyChanged(nameof(this.Items));
            }
        }

        #endregion Properties

        public override void Init(object initData)
        {
            // Starts with an empty collection so bindings have a non-null list before the first
            // download finishes.
            this.Items = new ObservableCollection<MenuDayGroup>();
            base.Init(initData);
            // initData must be a MenuClassDayInitData; with any other object the as cast gives
            // null and reading Date throws.
            var data = initData as MenuClassDayInitData;
            this.Date     = data.Date;
            this.ClassID  = data.ClassID;
            // The header shows only the day and month, for example 5 March becomes "05 March",
            // with the month name taken from the current culture.
            this.FilterModel = new ItemFilterPickerModel()
            {
                SelectedText = this.Date.ToString("dd MMMM"),
                HasManyItems = false
            };
        }

        /// <summary>
        /// Runs on every appearance, so returning to the page downloads the overview again; being
        /// async void, callers cannot await it or catch its exceptions.
        /// </summary>
        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The BusyHelper is disposed only after the awaited service call returns, so it spans
            // the whole download.
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                await ServiceHelper.GetService<IMenuService>().GetMenuClassOverviewByDay(ClassID, this.Date, (menuList) =>
                                                                                                             {
                                                                                                                 // A null result leaves Items and IsEmpty exactly as
                                                                                                                 // they were.
                                                                                                                 if (menuList != null)
                                                                                                                 {
                                                                                                                     // Declared outside both Select calls, so it carries
                                                                                                                     // over from the last row of one group to the first
                                                                                                                     // row of the next; ToList builds the rows in order,
                                                                                                                     // which this running comparison relies on.
                                                                                                                     string previousMealGroupTypeName = null;
                                                                                                                     this.Items =
                                                                                                                         new
                                                                                                                             ObservableCollection<MenuDayGroup>(menuList.Groups.Select(x =>
                                                                                                                                                                                          new MenuDayGroup()
                                                                                                                                                                                          {
                                                                                                                                                                                              GroupName = x.GroupName,
                                                                                                                                                                                              Types     = x.Types.Select(t =>
                                                                                                                                                                                                                         {
                                                                                                                                                                                                                             string mealGroupName = t.MealGroupTypeName;
                                                                                                                                                                                                                             // A name equal to the previous row's is blanked:
                                                                                                                                                                                                                             // names A, A, B become A, null, B.
                                                                                                                                                                                                                             if (previousMealGroupTypeName == mealGroupName)
                                                                                                                                                                                                                             {
                                                                                                                                                                                                                                 mealGroupName = null;
                                                                                                                                                                                                                             }

                                                                                                                                                                                                                             // Stores the original name, not the blanked one, so
                                                                                                                                                                                                                             // a run A, A, A gives A, null, null rather than
                                                                                                                                                                                                                             // alternating.
                                                                                                                                                                                                                             previousMealGroupTypeName = t.MealGroupTypeName;
                                                                                                                                                                                                                             return new MenuDayGroupType()
                                                                                                                                                                                                                             {
                                                                                                                                                                                                                                 MealGroupTypeName = mealGroupName,
                                                                                                                                                                                                                                 GroupTypeName     = t.GroupTypeName,
                                                                                                                                                                                                                                 PupilFullNames    = t.PupilFullNames
                                                                                                                                                                                                                             };
                                                                                                                                                                                                                         }).ToList()
                                                                                                                                                                                          }).ToList());

                                                                                     // Items was just assigned a non-null collection, so
                                                                                     // IsEmpty is true only when the response had no
                                                                                     // groups.
                                                                                     this.IsEmpty = !this.Items?.Any() ?? true;
                                                                                 }
                                                                             });
            }
        }
    }
}

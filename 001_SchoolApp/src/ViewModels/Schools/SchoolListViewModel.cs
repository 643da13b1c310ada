/*
 * Lets the user choose a school, grouped by region. On appearing, the schools are loaded, one
 * region is built per distinct region name, and the region and school matching the stored
 * SchoolHelper.SchoolId are preselected, falling back to the first ones. Changing the region
 * refilters the school list. The select command stores the choice in the secure cache,
 * SchoolHelper and the REST client before switching the main page to the news list.
 */
using FreshMvvm;
using SchoolApp.Base;
using SchoolApp.Base.Session;
using SchoolApp.Helpers;
using SchoolApp.Models;
using SchoolApp.Navigation;
using SchoolApp.RestService;
using SchoolApp.Services.Appflows;
using System.Windows.Input;
using Syncfusion.SfPopupLayout.XForms;
using System.Threading.Tasks;
using Xamarin.Forms;
using SchoolApp.Synchronization;
using System.Collections.Generic;
using System;
using SchoolApp.Shared.Models;
using System.Linq;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using Acr.UserDialogs;
using SchoolApp.Resx;
using SchoolApp.Base.MasterDetailNavigation;
using SchoolApp.ViewModels.News;

namespace SchoolApp.ViewModels.Schools
{
    public class SchoolListViewModel : SchoolApp.Base.ViewModels.BasePageModel
    {
        #region Properties
        private List<SchoolRegion> _Regions;
        public List<SchoolRegion> Regions
        {
            get
            {
                return this._Regions;
            }
            set
            {
                this._Regions = value;
                this.RaisePropertyChanged("Regions");
            }
        }

        private List<School> _Schools;
        public List<School> Schools
        {
            get
            {
                return this._Schools;
            }
            set
            {
                this._Schools = value;
                this.RaisePropertyChanged("Schools");
            }
        }

        private SchoolRegion _SelectedRegion;
        public SchoolRegion SelectedRegion
        {
            get
            {
                return this._SelectedRegion;
            }
            set
            {
                // Refilters the schools for the new region, keeping the current school if it
                // belongs to that region and otherwise taking the first.
                this._SelectedRegion = value;
                this.RaisePropertyChanged("SelectedRegion");
                this.FilterSchools(SelectedSchool?.Id);
            }
        }

        private School _SelectedSchool;
        public School SelectedSchool
        {
            get
            {
                return this._SelectedSchool;
            }
            set
            {
                this._SelectedSchool = value;
                this.RaisePropertyChanged("SelectedSchool");
            }
        }
        #endregion
        #region Commands
        public ICommand SelectCommand => new Command(OnSelect);
        #endregion
        /// <summary>
        /// Holds the full school list from the service. FilterSchools reads it, and refreshItems
        /// assigns it before setting any region.
        /// </summary>
        private List<SchoolModel> _SchoolModels;
        #region Methods
        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // A busy indicator is shown while the schools load; PageHeaderCommand is cleared once
            // loading finishes.
            using (new SchoolApp.Base.Helpers.BusyHelper(this, Resx.ResourceStrings.View_Loading))
            {
                await refreshItems();
                PageHeaderCommand = null;
            }
        }

        private async Task refreshItems()
        {
            await FreshMvvm.FreshIOC.Container.Resolve<IAppService>().GetSchools((schools) =>
            {
                if (schools != null)
                {
                    _SchoolModels = schools;
                    var school = schools.FirstOrDefault(x => x.SchoolID == SchoolHelper.SchoolId);
                    // Regions are matched by Name, since Id is always 0. For example, schools in
                    // North, South and North give two regions, North and South.
                    Regions = schools.GroupBy(x => x.Region)
                    .OrderBy(x => x.Key)
                    .Select(x => new SchoolRegion { Id = 0, Name = x.Key }).ToList();
                    // Uses the saved school's region if it exists; otherwise the first region.
                    // With no schools at all, the region is null.
                    var region = school != null ? Regions.FirstOrDefault(x => x.Name == school.Region) : null;
                    if (region == null)
                    {
                        region = Regions.FirstOrDefault();
                    }
                    // The setter filters using the previous SelectedSchool, which is null on first
                    // load. The explicit call after it then selects the saved school within the
                    // region.
                    this.SelectedRegion = region;
                    FilterSchools(school?.SchoolID);
                }
            });
        }

        private void FilterSchools(int? schoolID)
        {
            if (SelectedRegion != null)
            {
                // A null region compares as an empty string, so schools without a region appear
                // under a region with no name.
                this.Schools = _SchoolModels.Where(x => (x.Region ?? "") == (SelectedRegion.Name ?? "")).Select(x => new School { Region = x.Region, Name = x.Name, Id = x.SchoolID }).ToList();
                SelectedSchool = this.Schools.FirstOrDefault(x => x.Id == schoolID);
                if (SelectedSchool == null)
                {
                    SelectedSchool = this.Schools.FirstOrDefault();
                }
            }
        }
        async void OnSelect()
        {
            if (SelectedSchool != null)
            {
                var schoolData = new SchoolData() { ShoolID = SelectedSchool.Id, Name = SelectedSchool.Name };
                CacheManager.Instance.PutSecureValue<SchoolData>(Session.SCHOOL_KEY, schoolData);
                SchoolHelper.SchoolId = SelectedSchool.Id;
                // SchoolId was assigned just above, so Value is present.
                FreshMvvm.FreshIOC.Container.Resolve<IRestServiceClient>().SetSchoolID(SchoolHelper.SchoolId.Value);

                var mainPage = Application.Current.MainPage as CustomMasterDetailNavigationContainer;
                // The user state is updated before the news page is opened without animation.
                await mainPage.ChangeUserState(false);
                await mainPage.OpenPageModel(typeof(NewsListViewModel), animate: false);
            }
        }
        #endregion
    }
}

/*
 * Shows parents filtered by either one class or one pupil. It first loads classes with their
 * pupils from IPupilService, then all parents from IParentService. ClassPupils,
 * SelectedClassPupilId and SelectedViewType are shared state: ViewIsAppearing fills the classes
 * and selects the first class, then refreshItems refetches parents and applies whichever filter is
 * set. SelectPupils opens a popup, whose callback applyClassPupils changes the filter and triggers
 * a refresh. ClassPupils must be loaded before refreshItems runs, since both the name lookup and
 * the class filter read it.
 */
using FreshMvvm;
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Base.Controls.CardView;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Parents
{
    public class ParentListViewModel : BaseListPageModel<Parent>
    {
        /// <summary>
        /// All parents from the last fetch, before filtering; Items holds the filtered subset.
        /// </summary>
        List<Parent> _NotFilteredItems;
        public List<Parent> NotFilteredItems
        {
            get
            {
                return _NotFilteredItems;
            }
            set
            {
                _NotFilteredItems = value;
                RaisePropertyChanged("NotFilteredItems");
            }
        }

        /// <summary>
        /// Classes with their pupils, used for the header filters, the popup choices and turning
        /// pupil ids into names.
        /// </summary>
        private List<GroupFilterModel> ClassPupils;
        /// <summary>
        /// Holds a class GroupId when SelectedViewType is Class, or a pupil ItemId when it is
        /// Pupil.
        /// </summary>
        private int SelectedClassPupilId;
        private GroupFilterType SelectedViewType;
        protected override async void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Завантаження"))
            {
                var classPupilsResponse = await FreshIOC.Container.Resolve<IPupilService>().GetAllByClass();
                if (classPupilsResponse.Content == null)
                {
                    Acr.UserDialogs.UserDialogs.Instance.Alert("Помилка завантаження");
                    // Returning here skips the refresh, so the previously shown parents stay on
                    // screen.
                    return;
                }
                ClassPupils = classPupilsResponse.Content.Select(x => new GroupFilterModel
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

                // Select and ToList never return null, so only an empty class list is skipped here.
                if(ClassPupils.Count > 0)
                {
                    this.PageHeaderFilterList = ClassPupils.Select(x => new PageHeaderFilter { Id = x.GroupId, Name = x.Name }).Cast<IPageHeaderFilter>().ToList();

                    // The first class in the returned order becomes the filter on every
                    // appearance, replacing any class or pupil chosen earlier.
                    this.PageHeaderFilterSelected = new PageHeaderFilter { Name = ClassPupils[0].Name };
                    SelectedClassPupilId = ClassPupils[0].GroupId;
                    SelectedViewType = GroupFilterType.Class;
                }

                await refreshItems();

                this.PageHeaderCommandList = null;
            }
        }

        protected override void OnSelectedItemChanged(Parent item)
        {
        }

        private async Task refreshItems()
        {
            // Flattened pupils let each parent's pupil ids be shown as "LastName FirstName" names.
            var pupils = ClassPupils.SelectMany(x => x.GroupFilterItemModels).ToList();
            var parentsResponse = await FreshIOC.Container.Resolve<IParentService>().GetAll();
            // If the response has no content, NotFilteredItems is an empty list.
            NotFilteredItems = parentsResponse.Content?.Select(x => new Parent
            {
                Id = x.ID,
                FullName = x.FullName,
                PupilIds = x.Pupils,
                Pupils = pupils.Where(p => x.Pupils.Contains(p.ItemId)).Select(p => p.Name).ToList(),
                Code = x.Code,
                HasAccess = x.HasAccess
            }).ToList() ?? new List<Parent>();

            if(SelectedViewType == GroupFilterType.Class)
            {
                // In class view a parent is kept when any of their pupil ids is in the class; for
                // class pupils {4, 7}, a parent with PupilIds {7, 12} is kept.
                var classPupilIDs = ClassPupils.FirstOrDefault(x => x.GroupId == SelectedClassPupilId).GroupFilterItemModels.Select(x => x.ItemId).ToList();
                Items = NotFilteredItems.Where(x => x.PupilIds.Any(p => classPupilIDs.Contains(p))).ToList();
            }
            else
            {
                // In pupil view only parents whose PupilIds contain the chosen pupil id are kept.
                Items = NotFilteredItems.Where(x => x.PupilIds.Contains(SelectedClassPupilId)).ToList();
            }
        }

        public async Task SelectPupils()
        {
            // IsBusy covers only pushing the popup; applyClassPupils sets it again when a choice
            // is applied.
            IsBusy = true;
            var vm = new GroupSelectionPopupPage(new PupilSelectionViewModel(ClassPupils, applyClassPupils, false, "Класи/Учні"));
            await Application.Current.MainPage.Navigation.PushPopupAsync(vm);
            IsBusy = false;
        }

        /// <summary>
        /// A marked class is applied first and a marked pupil second, so if both are marked the
        /// pupil filter is the one left in place. A refresh runs only when the choice differs from
        /// the current view type or id.
        /// </summary>
        private async void applyClassPupils(List<GroupFilterModel> items)
        {
            IsBusy = true;
            var selectedClass = items.FirstOrDefault(x => x.IsSelected);
            if (selectedClass != null)
            {
                if (SelectedViewType != GroupFilterType.Class
                    || SelectedClassPupilId != selectedClass.GroupId)
                {
                    SelectedClassPupilId = selectedClass.GroupId;
                    SelectedViewType = GroupFilterType.Class;
                    PageHeaderFilterSelected = new PageHeaderFilter { Id = selectedClass.GroupId, Name = selectedClass.Name };
                    // The parents are fetched and filtered again before continuing, so
                    // IsBusy stays true during the reload.
                    await refreshItems();
                }
            }

            var selectedPupil = items.SelectMany(x => x.GroupFilterItemModels).FirstOrDefault(x => x.IsSelected);
            if (selectedPupil != null)
            {
                if (SelectedViewType != GroupFilterType.Pupil
                    || SelectedClassPupilId != selectedPupil.ItemId)
                {
                    SelectedClassPupilId = selectedPupil.ItemId;
                    SelectedViewType = GroupFilterType.Pupil;
                    PageHeaderFilterSelected = new PageHeaderFilter { Id = selectedPupil.ItemId, Name = selectedPupil.Name };
                    await refreshItems();
                }
            }

            IsBusy = false;
        }
    }
}

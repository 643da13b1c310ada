/*
 * Shows pupils grouped by class. When the page appears it fetches all class-to-pupil groups once,
 * turns each group into a header filter and selects the first one. The list shown is then cut from
 * that cached data for the selected class, both on load and whenever the filter changes, with no
 * further service call.
 */
using Acr.UserDialogs;
using FreshMvvm;
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApp.ViewModels.Pupils
{
    public class PupilClassViewModel : BaseListPageModel<Pupil>
    {
        /// <summary>
        /// Groups cached by the last load; filterPupilList reads from here, not from the service.
        /// </summary>
        private List<ClassPupilModel> classPupils;

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                var classPupilResponse = await FreshIOC.Container.Resolve<IPupilService>().GetAllByClass(true);
                // With a null or empty result nothing is cached and the filters are left
                // unchanged.
                if (classPupilResponse?.Content != null && classPupilResponse.Content.Any())
                {
                    classPupils = classPupilResponse.Content;
                    PageHeaderFilterList = classPupils.Select(x => (IPageHeaderFilter)new Base.ViewModels.PageHeaderFilter { Id = x.ClassID, Name = x.Name }).ToList();
                    PageHeaderFilterSelected = PageHeaderFilterList[0];
                }
                filterPupilList();
                PageHeaderCommandList = null;
            }
        }

        private void filterPupilList()
        {
            if (PageHeaderFilterSelected != null)
            {
                var classID = PageHeaderFilterSelected.Id;
                // Looks up the group whose ClassID matches the filter Id; if none matches, Items
                // becomes null.
                var classPupilReps = classPupils.FirstOrDefault(x => x.ClassID == classID);

                Items = classPupilReps?.PupilList.Select(x => new Pupil
                {
                    Id = x.ID,
                    Birthday = x.Birthday,
                    FirstName = x.FirstName,
                    ClassId = x.ClassID,
                    LastName = x.LastName,
                    ParentIds = x.Parents
                }).ToList();
            }
        }

        protected override void OnSelectedItemChanged(Pupil item)
        {
        }
        protected override void FilterChanged()
        {
            // Filter changes that arrive before the first list is built are ignored.
            if (Items != null && PageHeaderFilterSelected != null)
            {
                filterPupilList();
            }
        }
    }
}

/*
 * Lists pupils filtered by class and calls the pupil service again for every filter change. On
 * appearing it loads all classes and builds one header filter per class. A leading entry with Id
 * -1 stands for pupils without a class and is selected by default. Pupils are then fetched for
 * SelectedClassId, and FilterChanged turns the chosen filter into SelectedClassId before fetching
 * again.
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
using System.Threading.Tasks;

namespace SchoolApp.ViewModels.Pupils
{
    public class PupilListViewModel : BaseListPageModel<Pupil>
    {
        private List<Class> Classes;
        /// <summary>
        /// Null stands for the Id -1 entry; any other value is a class Id passed to GetAll.
        /// </summary>
        private int? SelectedClassId;
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                var classResponse = await FreshIOC.Container.Resolve<IClassService>().GetAll();
                if (classResponse.Content != null)
                {
                    Classes = classResponse.Content.Select(x => new Class
                    {
                        Id = x.ID,
                        Name = x.Name
                    }).ToList();
                    PageHeaderFilterList = classResponse.Content.Select(x => (IPageHeaderFilter)new Base.ViewModels.PageHeaderFilter { Id = x.ID, Name = x.Name }).ToList();
                    // Inserted at index 0 so it comes first and becomes the default selection on
                    // the next line.
                    PageHeaderFilterList.Insert(0, new Base.ViewModels.PageHeaderFilter { Id = -1, Name = "Учні без класу" });
                    PageHeaderFilterSelected = PageHeaderFilterList[0];
                }

                // On first appearance SelectedClassId has not been set yet, so this call passes
                // null, matching the selected -1 entry.
                await filterPupilList();
                PageHeaderCommandList = null;
            }
        }

        private async Task filterPupilList()
        {
            var pupilResponse = await FreshIOC.Container.Resolve<IPupilService>().GetAll(SelectedClassId);
            Items = pupilResponse.Content?.Select(x => new Pupil
            {
                Id = x.ID,
                Birthday = x.Birthday,
                FirstName = x.FirstName,
                ClassId = x.ClassID,
                LastName = x.LastName,
                ParentIds = x.Parents
            }).ToList();
        }

        protected override void OnSelectedItemChanged(Pupil item)
        {
        }

        protected override async void FilterChanged()
        {
            if (Items != null && PageHeaderFilterSelected != null)
            {
                IsBusy = true;
                // Example: a filter with Id 7 sets SelectedClassId to 7, while the Id -1 entry
                // sets it to null.
                SelectedClassId = PageHeaderFilterSelected.Id != -1 ? PageHeaderFilterSelected.Id : default(int?);
                await filterPupilList();
                IsBusy = false;
            }
        }
    }
}

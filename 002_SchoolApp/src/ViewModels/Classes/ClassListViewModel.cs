/*
 * Lists every class returned by IClassService. Each appearance reloads the items under a loading
 * dialog, maps each result to a Class and then clears the page header commands. Selecting an item
 * does nothing.
 */
using Acr.UserDialogs;
using FreshMvvm;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Classes
{
    public class ClassListViewModel : BaseListPageModel<Class>
    {
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                await refreshItems();

                PageHeaderCommandList = null;
            }
        }

        protected override void OnSelectedItemChanged(Class item)
        {

        }

        private async Task refreshItems()
        {
            var results = await FreshIOC.Container.Resolve<IClassService>().GetAll();
            // When the call yields no Content, the null-conditional skips the mapping and Items
            // becomes null rather than an empty list.
            Items = results.Content?.Select(x => new Class
            {
                Id = x.ID,
                Name = x.Name,
                Grade = x.Grade,
                SupervisorID = x.SupervisorID
            }).ToList();
        }
    }
}

/*
 * Lists every discipline returned by IDisciplineService, reloading on each appearance under a
 * loading dialog and then clearing the page header commands. Selecting an item has no effect.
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

namespace SchoolApp.ViewModels.Disciplines
{
    public class DisciplineListViewModel : BaseListPageModel<Discipline>
    {
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                await refreshItems();

                // Header commands are cleared only after the items have loaded.
                PageHeaderCommandList = null;
            }
        }

        protected override void OnSelectedItemChanged(Discipline item)
        {

        }

        private async Task refreshItems()
        {
            var results = await FreshIOC.Container.Resolve<IDisciplineService>().GetAll();
            // A null Content makes Items null instead of empty. Each Discipline takes the result's
            // Teachers value as its TeacherIds.
            Items = results.Content?.Select(x => new Discipline
            {
                Id = x.ID,
                Name = x.Name,
                TeacherIds = x.Teachers
            }).ToList();
        }
    }
}

using Acr.UserDialogs;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SchoolApp.ViewModels.Classes
{
    public class ClassListViewModel : BaseListPageModel<Class>
    {
        public override async void ViewIsAppearing(object sender, EventArgs e)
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
            var results = await ServiceHelper.GetService<IClassService>().GetAll();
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

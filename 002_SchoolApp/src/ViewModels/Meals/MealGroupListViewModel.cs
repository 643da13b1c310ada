/*
 * Lists meal groups. Each time the page appears it shows a loading overlay, fetches all groups
 * from the meal service and maps them to MealGroup items for the base list page. Selecting an item
 * does nothing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using SchoolApp.Base;
using SchoolApp.Base.Navigation;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using Acr.UserDialogs;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.Meals
{
    public class MealGroupListViewModel : BaseListPageModel<MealGroup>
    {
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            using (UserDialogs.Instance.Loading("Завантаження", null, null, true, MaskType.Black))
            {
                await refreshItems();
                PageHeaderCommandList = null;
            }
        }
        protected override void OnSelectedItemChanged(MealGroup item)
        {
        }
        private async Task refreshItems()
        {
            var result = await FreshIOC.Container.Resolve<IMealService>().GetAll();
            // If the response has no content, Items becomes null rather than an empty list.
            Items = result.Content?.Select(x => new MealGroup
            {
                Id = x.ID,
                Name = x.Name
            }).ToList();
        }
    }
}

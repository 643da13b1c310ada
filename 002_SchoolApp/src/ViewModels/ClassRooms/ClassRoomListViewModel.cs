/*
 * Loads every classroom from the class-room service when the page appears and shows them as list
 * items, mapping each returned ID and Name onto a ClassRoom. A loading dialog stays up until the
 * fetch finishes, and the header command list is then cleared.
 */
using Acr.UserDialogs;
using FreshMvvm;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SchoolApp.ViewModels.ClassRooms
{
    public class ClassRoomListViewModel : BaseListPageModel<ClassRoom>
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

        protected override void OnSelectedItemChanged(ClassRoom item)
        {
        }

        private async Task refreshItems()
        {
            var roomsReposnse = await FreshIOC.Container.Resolve<IClassRoomService>().GetAll();
            // A null Content leaves Items null rather than an empty list.
            Items = roomsReposnse.Content?.Select(x => new ClassRoom
            {
                Id = x.ID,
                Name = x.Name
            }).ToList();
        }
    }
}

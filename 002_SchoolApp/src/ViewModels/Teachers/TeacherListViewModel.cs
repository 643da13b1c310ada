/*
 * Loads all teachers from the teacher service each time the page appears and shows them as list
 * items. Each result's ID, full name, discipline ids, code and access flag are copied into a
 * Teacher. Selection does nothing, and the header command list is cleared after loading.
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

namespace SchoolApp.ViewModels.Teachers
{
    public class TeacherListViewModel : BaseListPageModel<Teacher>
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

        protected override void OnSelectedItemChanged(Teacher item)
        {
        }

        private async Task refreshItems()
        {
            var teachersReposnse = await FreshIOC.Container.Resolve<ITeacherService>().GetAll();
            // If the response has no Content, Items is set to null.
            Items = teachersReposnse.Content?.Select(x => new Teacher
            {
                Id = x.ID,
                FullName = x.FullName,
                DisciplineIds = x.Disciplines,
                Code = x.Code,
                HasAccess = x.HasAccess
            }).ToList();
        }
    }
}

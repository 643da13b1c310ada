/*
 * Loads the workshop list from IWorkshopService each time the view appears. Each entry is mapped
 * to a Workshop whose schedule is turned into display strings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Workshops
{
    public class WorkshopListViewModel : BaseListPageModel<Workshop>
    {
        #region Fields

        #endregion

        #region Properties
        #endregion

        #region Init

        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                await refreshItems();
                PageHeaderCommandList = null;
            }
        }

        #endregion

        #region Methods

        #region Overrides of BaseListPageModel<Workshops>

        /// <summary>
        /// Empty: selecting a workshop triggers nothing here.
        /// </summary>
        protected override void OnSelectedItemChanged(Workshop item)
        {
        }

        #endregion

        /// <summary>
        /// If the response Content is null, Items is set to null rather than to an empty list.
        /// </summary>
        private async Task refreshItems()
        {
            var list = await FreshIOC.Container.Resolve<IWorkshopService>().GetWorkshopList();

            Items = list.Content?.Select(x => new Workshop()
            {
                Id = x.WorkshopModel.ID,
                Name = x.WorkshopModel.Name,
                ClassRoomId = x.WorkshopModel.ClassRoomID,
                TeacherIds = x.WorkshopModel.Teachers,
                Times = x.Times.Select(t =>
                {
                    // Looks up the day name by id. With no match the name is null and the string
                    // starts with a space. Each slot becomes the day name, the start time, a dash
                    // and the end time, giving one string per slot in server order.
                    var dayName = DatetimeHelper.GetDayOfWeeks().FirstOrDefault(d => d.Id == t.DayOfWeek)?.Name;
                    return $"{dayName} {t.StartTime.ToTimeString()} - {t.EndTime.ToTimeString()}";
                }).ToList()
            }).ToList();
        }

        #endregion
    }
}

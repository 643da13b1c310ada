/*
 * Shows, read-only, how one class's pupils are spread over menu groups and types on one day. Init
 * takes the class and date from MenuClassDayInitData. Each appearance loads the overview from the
 * menu service under a loading overlay, then maps groups and their types into MenuDayGroup items.
 */
using System;
using System.Linq;
using FreshMvvm;
using SchoolApp.Base;
using SchoolApp.Base.Navigation;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Views.Child;
using Acr.UserDialogs;

namespace SchoolApp.ViewModels.Menu
{
    class MenuClassDayOverviewViewModel : BaseListPageModel<MenuDayGroup>
    {
        private DateTime Date;
        private int ClassID;
        public override void Init(object initData)
        {
            base.Init(initData);
            // Init expects a MenuClassDayInitData; the as cast yields null for any other type.
            var data = initData as MenuClassDayInitData;
            Date = data.Date;
            ClassID = data.ClassID;
        }
        protected override void OnSelectedItemChanged(MenuDayGroup item)
        {

        }
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            using (UserDialogs.Instance.Loading("Завантаження", null, null, true, MaskType.Black))
            {
                var result = await FreshIOC.Container.Resolve<IMenuService>().GetMenuClassOverviewByDay(ClassID, Date);
                // When the response has no content, Items keeps whatever it held before.
                if (result.Content != null)
                {
                    Items = result.Content.Groups.Select(x => new MenuDayGroup
                    {
                        GroupName = x.GroupName,
                        Types = x.Types.Select(t => new MenuDayGroupType
                        {
                            GroupTypeName = t.GroupTypeName,
                            PupilFullNames = t.PupilFullNames
                        }).ToList()
                    }).ToList();
                }
                
                PageHeaderCommandList = null;
                // Disables item selection, which matches OnSelectedItemChanged doing nothing.
                IsSelectionDisabled = true;
            }
        }
    }

    /// <summary>
    /// Carries the class and day that MenuClassDayOverviewViewModel.Init reads.
    /// </summary>
    public class MenuClassDayInitData
    {
        public int ClassID { get; set; }
        public DateTime Date { get; set; }
    }
}

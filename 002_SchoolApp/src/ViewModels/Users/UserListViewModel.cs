/*
 * Shows users with an optional group filter applied locally. The full mapped list from the user
 * service is kept in _NotFilteredItems and shown first. FilterChanged rebuilds Items from that
 * copy, so changing the filter makes no service call.
 */
using Acr.UserDialogs;
using FreshMvvm;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SchoolApp.ViewModels.Users
{
    public class UserListViewModel : BaseListPageModel<User>
    {
        /// <summary>
        /// Unfiltered source for every filter pass; set only by refreshItems.
        /// </summary>
        private List<User> _NotFilteredItems;
        private List<UserGroup> UserGroups;

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                UserGroups = new List<UserGroup>();
                PageHeaderFilterList = new List<Base.Page.IPageHeaderFilter>();
                // The only filter entry is Id -1, which FilterChanged treats as no filter.
                PageHeaderFilterList.Insert(0,new Base.ViewModels.PageHeaderFilter { Id = -1, Name = "Всі групи" });
                PageHeaderFilterSelected = PageHeaderFilterList[0];
                await refreshItems();
                PageHeaderCommandList = null;
            }
        }

        protected override void OnSelectedItemChanged(User item)
        {
        }

        protected override void FilterChanged()
        {
            if(_NotFilteredItems != null && PageHeaderFilterSelected != null)
            {
                // Example: Id -1 keeps every user, while Id 4 keeps only users whose UserGroupId
                // is 4.
                Items = _NotFilteredItems.Where(x=> PageHeaderFilterSelected.Id == -1 || x.UserGroupId == PageHeaderFilterSelected.Id).ToList();
            }
        }

        private async Task refreshItems()
        {
            var userReposnse = await FreshIOC.Container.Resolve<IUserService>().GetAll();
            _NotFilteredItems = userReposnse.Content?.Select(x => new User
            {
                Id = x.ID,
                FullName = x.FullName,
                Email = x.Email,
                Code = x.Code,
                UserGroupId = x.UserGroupId
            }).ToList();
            // Items and the cache start as the same list instance; filtering replaces Items with a
            // new list and leaves the cache whole.
            Items = _NotFilteredItems;
        }
    }
}

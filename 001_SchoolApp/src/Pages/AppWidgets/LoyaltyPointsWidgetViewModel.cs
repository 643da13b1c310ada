/*
 * Backs a loyalty-points widget. RefreshAsync asks the user service for the current user's points
 * and, in the callback, builds an Item holding the formatted point list, the active-points total
 * and a URL. Setting Item raises change notification through SetField, and OnLoadFinished then
 * tells the host whether an Item exists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.RestService;
using SchoolApp.Synchronization;
using Microsoft.Maui.Controls;

namespace SchoolApp.Pages.AppWidgets
{
    public class LoyaltyPointsWidgetViewModel : PropertyChangedBase, IRefreshableViewModel
    {
        public ICommand OpenLoyaltyPoints
        {
            get
            {
                return new Command(async () =>
                {
                    await PageNavigation.NavigateAsync<ViewModels.Loyalty.LoyaltyPointsViewModel, Loyalty.LoyaltyPointsPage>();
                });
            }
        }

        /// <summary>
        /// Receives true whenever Item is non-null, including an Item kept from an earlier refresh.
        /// </summary>
        public Action<bool> OnLoadFinished;
        Models.LoyaltyPoints _Item;
        public Models.LoyaltyPoints Item
        {
            get { return _Item; }
            set { SetField(ref _Item, value); }
        }

        public async Task RefreshAsync()
        {
            await ServiceHelper.GetService<IUserService>().GetUserLoyaltyPoints(x =>
           {
               // A null result or one requiring payment leaves Item unchanged.
               if (x != null && !x.RequirePayment)
               {
                   // TotalPoints counts only active entries, so 10 active and 5 inactive total 10;
                   // a missing user adds nothing to the URL.
                   Item = new Models.LoyaltyPoints()
                   {
                       Points = x.Points.Select(x => new Models.LoyaltyPoint()
                       {
                           Comment = x.Comment,
                           Date = x.Date.ToString("MM/dd/yyyy"),
                           IsActive = x.IsActive,
                           Point = x.Point
                       })?.ToList(),
                       TotalPoints = x.Points.Where(x => x.IsActive).Sum(x => x.Point),
                       URL = x.BaseUrl + AccountManager.Instance.CurrentUser?.ID,
                       UsageInfo = x.UsageInfo
                   };

               }
               OnLoadFinished?.Invoke(Item != null);
           });
        }
    }
}

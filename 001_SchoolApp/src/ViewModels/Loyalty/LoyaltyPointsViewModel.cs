using System;
using System.Linq;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Synchronization;

namespace SchoolApp.ViewModels.Loyalty
{
    /// <summary>
    /// The user's loyalty points page: the total of active points, the usage text, the personal
    /// link and the history of points.
    /// </summary>
    public class LoyaltyPointsViewModel : BasePageModel
    {
        #region Properties

        private LoyaltyPoints _Item;
        public LoyaltyPoints Item
        {
            get { return _Item; }
            set
            {
                _Item = value;
                RaisePropertyChanged(nameof(Item));
            }
        }

        #endregion

        #region Overrided Methods

        /// <summary>
        /// Every appearance reloads the points, first from the cache and then from the server.
        /// </summary>
        public async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                await ServiceHelper.GetService<IUserService>().GetUserLoyaltyPoints(x =>
                {
                    // A null result or one that requires payment leaves Item unchanged, as on the
                    // widget; only active entries count toward the total.
                    if (x != null && !x.RequirePayment)
                    {
                        Item = new LoyaltyPoints()
                        {
                            Points = x.Points?.Select(p => new LoyaltyPoint()
                            {
                                Comment = p.Comment,
                                Date = p.Date.ToString("MM/dd/yyyy"),
                                IsActive = p.IsActive,
                                Point = p.Point
                            }).ToList(),
                            TotalPoints = x.Points?.Where(p => p.IsActive).Sum(p => p.Point) ?? 0,
                            URL = x.BaseUrl + AccountManager.Instance.CurrentUser?.ID,
                            UsageInfo = x.UsageInfo
                        };
                    }
                });
            }
        }

        #endregion
    }
}

/*
 * Shows one pupil payment balance passed from the list page and, for pupil users, marks it as
 * viewed on the server. Init takes the PupilPaymentBalanceModel from initData. When the user is a
 * pupil and the item carries a notification count, PaymentBalanceReviewed runs without being
 * awaited. It calls the service only when online and authenticated, and asks the session to
 * refresh notification counts when the server's reply requests it.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.ViewModels.PupilPayment2
{
    public class PupilPaymentBalanceViewModel : BasePageModel
    {
        public override void Init(object initData)
        {
            base.Init(initData);

            PaymentBalanceItem = initData as PupilPaymentBalanceModel;

            // The list page sets NotificationNumber to null when there are no unviewed payments,
            // so balances that are already viewed send no request.
            if(AccountManager.Instance.CurrentUser.UserType == UserGroupType.Pupil && !string.IsNullOrEmpty(PaymentBalanceItem.NotificationNumber))
            {
                PaymentBalanceReviewed();
            }
        }

        async void PaymentBalanceReviewed()
        {
            if (SyncManager.Instance.IsOnlineAndAuthenticated)
            {
                var result = await ServiceHelper.GetService<IPupilPayment2Service>().PaymentBalanceReviewed(PaymentBalanceItem.ID, PaymentBalanceItem.PupilID);
                if(result?.Content != null)
                {
                    if (result.Content.RefreshNotifications)
                    {
                        // The refresh task is discarded, so this method does not wait for the
                        // counts to update.
                        _ = ServiceHelper.GetService<ISession>().UpdateNotificationNumbers(false, ConnectionMissingAction.InternetConnectionPage, false);
                    }
                }
            }
        }

        PupilPaymentBalanceModel _PaymentBalanceItem;

        public PupilPaymentBalanceModel PaymentBalanceItem
        {
            get => _PaymentBalanceItem; 
            set
            {
                _PaymentBalanceItem = value;
                RaisePropertyChanged(nameof(PaymentBalanceItem));
            }
        }
    }
}

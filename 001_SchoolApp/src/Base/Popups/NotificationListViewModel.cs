using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.Base.Popups
{
    /// <summary>
    /// View model for the popup with the latest parent notification calls; ticking an item sends
    /// its approval.
    /// </summary>
    public class NotificationListViewModel : PropertyChangedBase
    {
        private ObservableCollection<NotificationInfo> _Models;

        public NotificationListViewModel(List<NotificationInfo> models)
        {
            Models = new ObservableCollection<NotificationInfo>(models ?? new List<NotificationInfo>());
            // From here on a tick is the user's: the values the items were built with send nothing.
            foreach (var model in Models)
                model.IsListed = true;
        }

        public string Caption => ResourceStrings.Notifications;

        public ObservableCollection<NotificationInfo> Models
        {
            get => _Models;
            set => SetField(ref _Models, value);
        }
    }

    /// <summary>
    /// One notification call in the list. Once listed, setting IsApproved from false to true sends
    /// the approval for this ID; the checkbox is disabled once it is approved.
    /// </summary>
    public class NotificationInfo : PropertyChangedBase
    {
        private bool _IsApproved;

        internal bool IsListed { get; set; }

        public int ID { get; set; }
        public string Parent { get; set; }
        public string Pupil { get; set; }
        public string Text { get; set; }
        public string Time { get; set; }

        public bool IsApproved
        {
            get => _IsApproved;
            set
            {
                // Only the user's change from not approved to approved is sent; the value an item
                // is built with from the server's answer is set before it is listed.
                bool approve = !_IsApproved && value && ID > 0 && IsListed;
                SetField(ref _IsApproved, value);
                if (approve)
                    SendApproval();
            }
        }

        private async void SendApproval()
        {
            try
            {
                var response = await ServiceHelper.GetService<IMessageService>().SendParentNotificationCallApproval(new ParentNotificationCallApprovalModel { LogUserID = ID });
                // A failed approval unticks the item again so it can be retried.
                if (response?.Content != true)
                {
                    _IsApproved = false;
                    OnPropertyChanged(nameof(IsApproved), false);
                }
            }
            catch (System.Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }
    }
}

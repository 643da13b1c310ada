/*
 * Pairs a notification list with a summary of the latest one, whose time is kept as a string
 * rather than a DateTime.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class ParentNotificationModel
    {
        public ParentNotificationInfoModel LastNotification { get; set; }
        public List<NotificationInfoModel> Notifications { get; set; }
    }

    public class ParentNotificationInfoModel
    {
        public string ParentFullName { get; set; }
        public string Notification { get; set; }
        public string Time { get; set; }
    }
}

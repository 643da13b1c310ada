using System;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// A push notification message sent to a device (api/User/GetOSNotificationMessages); the ID
    /// also serves as the paging cursor for older messages.
    /// </summary>
    public class NotificationMessageModel
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public DateTime Date { get; set; }
    }
}

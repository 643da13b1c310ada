/*
 * Describes one notification by ID, NotificationDataType kind, text and notifier ID.
 */
namespace SchoolApp.Shared.Models
{
    public class NotificationInfoModel
    {
        public int NotificationID { get; set; }
        public NotificationDataType Type { get; set; }
        public string Text { get; set; }
        public int NotifierID { get; set; }
    }
}

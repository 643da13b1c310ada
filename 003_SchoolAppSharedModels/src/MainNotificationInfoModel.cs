/*
 * A notification's ID, type and text, together with a notifier ID.
 */
namespace SchoolApp.Shared.Models
{
    public class MainNotificationInfoModel
    {
        public int NotificationID { get; set; }
        public NotificationDataType Type { get; set; }
        public string Text { get; set; }

        public int NotifierID { get; set; }
    }
}

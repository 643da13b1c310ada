namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// A notification to send: its ID, notifier ID, type and text.
    /// </summary>
    public class SendNotificationModel
    {
        public int NotificationID { get; set; }
        public int NotifierID { get; set; }
        public NotificationDataType Type { get; set; }
        public string Text { get; set; }
    }
}

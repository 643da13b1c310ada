/*
 * Poll notification message: PollId is read from the "PollId" custom-data key when present, and
 * otherwise stays 0.
 */
namespace SchoolApp.Base.PushNotifications.Messages;

public class PollPushNotificationMessage : PushNotificationMessage
{
    public PollPushNotificationMessage(OSNotification notification) : base(notification)
    {
        if (notification.CustomData.ContainsKey("PollId"))
        {
            PollId = int.Parse(notification.CustomData["PollId"]);
        }
    }

    public int PollId { get; }
}

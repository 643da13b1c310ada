/*
 * Class message notification that reads MessageId and ClassId from custom data with int.Parse. An
 * absent key leaves the value at 0, and a non-numeric value throws FormatException.
 */
namespace SchoolApp.Base.PushNotifications.Messages;

public class ClassMessagePushNotificationMessage : PushNotificationMessage
{
    public ClassMessagePushNotificationMessage(OSNotification notification)
        : base(notification)
    {
        if (notification.CustomData.ContainsKey("MessageId"))
        {
            this.MessageId = int.Parse(notification.CustomData["MessageId"]);
        }
        if (notification.CustomData.ContainsKey("ClassId"))
        {
            this.ClassId = int.Parse(notification.CustomData["ClassId"]);
        }
    }

    public int MessageId { get; }

    public int ClassId { get; }
}

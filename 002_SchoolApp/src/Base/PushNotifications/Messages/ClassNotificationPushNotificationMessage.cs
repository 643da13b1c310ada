/*
 * Class notification message that also carries ClassId, read from the custom data key named
 * "ClassId".
 */
namespace SchoolApp.Base.PushNotifications.Messages
{
    public class ClassNotificationPushNotificationMessage : PushNotificationMessage
    {
        public ClassNotificationPushNotificationMessage(OSNotification notification)
            : base(notification)
        {
            // Without the key, ClassId stays 0; non-numeric text makes int.Parse throw.
            if (notification.CustomData.ContainsKey(nameof(ClassId)))
            {
                ClassId = int.Parse(notification.CustomData[nameof(ClassId)]);
            }
        }

        public int ClassId { get; }
    }
}

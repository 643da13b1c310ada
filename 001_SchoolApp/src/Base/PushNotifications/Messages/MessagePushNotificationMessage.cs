/*
 * Carries two integer message group ids read from a notification's custom data, in addition to
 * what PushNotificationMessage reads.
 */
using OneSignalSDK.DotNet;

namespace SchoolApp.Base.PushNotifications.Messages
{
    public class MessagePushNotificationMessage : PushNotificationMessage
    {
        #region Construktor

        public MessagePushNotificationMessage(OSNotification notification)
            : base(notification)
        {
            // Each key is optional and handled on its own. A missing key leaves its property at 0,
            // while a non-numeric value makes int.Parse throw.
            if (notification.CustomData.ContainsKey("MessageGroupFromId"))
            {
                MessageGroupFromId = int.Parse(notification.CustomData["MessageGroupFromId"]);
            }

            if (notification.CustomData.ContainsKey("MessageGroupToId"))
            {
                MessageGroupToId = int.Parse(notification.CustomData["MessageGroupToId"]);
            }
        }

        #endregion Construktor

        public int MessageGroupFromId { get; }

        public int MessageGroupToId { get; }
    }
}

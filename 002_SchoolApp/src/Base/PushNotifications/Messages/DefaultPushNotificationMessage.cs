/*
 * Default message that may carry a CardListType read from custom data.
 */
using SchoolApp.Shared.Models;

namespace SchoolApp.Base.PushNotifications.Messages
{
    public class DefaultPushNotificationMessage : PushNotificationMessage
    {
        public DefaultPushNotificationMessage(OSNotification notification)
            : base(notification)
        {
            if (notification.CustomData.ContainsKey(nameof(CardListType)))
            {
                // The cast is unchecked, so any integer is kept, even an undefined one; an absent
                // key leaves null.
                CardListType = (CardListType)int.Parse(notification.CustomData[nameof(CardListType)]);
            }
        }

        public CardListType? CardListType { get; }
    }
}

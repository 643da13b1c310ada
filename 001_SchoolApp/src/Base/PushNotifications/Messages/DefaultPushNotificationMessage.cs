/*
 * Reads two optional integer fields from the notification's custom data and casts them to
 * CardListType and PushNotificationType. A missing key leaves its property null.
 */
using JetBrains.Annotations;
using OneSignalSDK.DotNet.Core.Notifications;
using SchoolApp.Shared.Models;

namespace  SchoolApp.Base.PushNotifications.Messages;

[UsedImplicitly]
public class DefaultPushNotificationMessage : PushNotificationMessage
{
    public DefaultPushNotificationMessage(OSNotification notification) : base(notification)
    {
        if (notification.CustomData.ContainsKey("CardListType"))
        {
            // A number that is not defined in the enum is still cast without error, so "99"
            // becomes CardListType 99.
            CardListType = (CardListType)int.Parse(notification.CustomData["CardListType"]);
        }

        // The key is lowercase, unlike "CardListType", and the lookup must match it exactly.
        if (notification.CustomData.ContainsKey("pushnotificationtype"))
        {
            NotificationType = (PushNotificationType)int.Parse(notification.CustomData["pushnotificationtype"]);
        }
    }

    public CardListType? CardListType { get; }

    public PushNotificationType? NotificationType { get; }
}

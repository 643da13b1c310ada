/*
 * Manages mappings from each PushNotificationMessageType to a creator that turns an OSNotification
 * into a message; mappings can be set, replaced in bulk or cleared, and BuildMessage picks the
 * creator by the given type.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Shared;

namespace SchoolApp.Base.PushNotifications.Messages
{
    public interface IPushNotificationMessageFactory
    {
        void ClearMappings();
        void SetMapping(PushNotificationMessageType notificationType, Func<OSNotification, PushNotificationMessage> creator);
        /// <summary>
        /// Sets several type-to-creator mappings in one call.
        /// </summary>
        void SetMappings(Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> mappings);
        void ClearMapping(PushNotificationMessageType notificationType);
        PushNotificationMessage BuildMessage(PushNotificationMessageType notificationType, OSNotification notification);
    }
}

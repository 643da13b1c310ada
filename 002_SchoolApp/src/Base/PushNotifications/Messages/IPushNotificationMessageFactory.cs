/*
 * Contract for a registry of creator functions keyed by PushNotificationMessageType. Mappings are
 * added one at a time or as a dictionary, and removed one at a time or all at once.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Shared;


namespace SchoolApp.Base.PushNotifications.Messages
{
    /// <summary>
    /// Tvornica odgovorna za izgradnju messagea.
    /// </summary>
    public interface IPushNotificationMessageFactory
    {
        void ClearMappings();

        void SetMapping(PushNotificationMessageType notificationType, Func<OSNotification, PushNotificationMessage> creator);

        void SetMappings(Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> mappings);

        void ClearMapping(PushNotificationMessageType notificationType);

        /// <summary>
        /// Takes a message type and an OSNotification and returns a PushNotificationMessage.
        /// Implementations decide what an unmapped type yields.
        /// </summary>
        PushNotificationMessage BuildMessage(PushNotificationMessageType notificationType, OSNotification notification);
    }
}

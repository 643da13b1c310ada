/*
 * Turns a raw OSNotification into a typed message by looking up a creator function for the
 * notification type. Both the constructor and ClearMappings start Mappings with a Default entry,
 * and PushNotificationsService.Configure replaces the mappings through ClearMappings followed by
 * SetMappings. A type with no creator, including Default after ClearMapping, still yields a
 * DefaultPushNotificationMessage.
 */
namespace SchoolApp.Base.PushNotifications.Messages
{
    using SchoolApp.Shared;

    using System;
    using System.Collections.Generic;

    public class PushNotificationMessageFactory : IPushNotificationMessageFactory
    {
        /// <summary>
        /// ClearMappings replaces this public dictionary, so a reference to the old one held
        /// elsewhere no longer affects the factory.
        /// </summary>
        public Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> Mappings;

        /// <summary>
        /// Returns a fresh lambda on each access, and every call to it builds a
        /// DefaultPushNotificationMessage.
        /// </summary>
        private static Func<OSNotification, PushNotificationMessage> DefaultNotification
        {
            get
            {
                return (notification) => { return new DefaultPushNotificationMessage(notification); };
            }
        }

        public PushNotificationMessageFactory()
        {
            this.Mappings = new Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>>()
            {
                { PushNotificationMessageType.Default, DefaultNotification }
            };
        }

        public PushNotificationMessage BuildMessage(PushNotificationMessageType notificationType, OSNotification notification)
        {
            if (this.Mappings.ContainsKey(notificationType))
            {
                return this.Mappings[notificationType](notification);
            }

            return DefaultNotification(notification);
        }

        /// <summary>
        /// Adds or replaces; the indexer overwrites an existing creator instead of throwing the way
        /// Add would.
        /// </summary>
        public void SetMapping(PushNotificationMessageType notificationType, Func<OSNotification, PushNotificationMessage> creator)
        {
            this.Mappings[notificationType] = creator;
        }

        public void ClearMappings()
        {
            this.Mappings = new Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>>()
            {
                { PushNotificationMessageType.Default, DefaultNotification }
            };
        }

        public void ClearMapping(PushNotificationMessageType notificationTypeId)
        {
            this.Mappings.Remove(notificationTypeId);
        }

        public void SetMappings(Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> mappings)
        {
            foreach (var item in mappings)
            {
                this.Mappings[item.Key] = item.Value;
            }
        }
    }
}

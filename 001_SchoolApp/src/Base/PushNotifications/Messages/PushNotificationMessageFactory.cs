/*
 * Builds PushNotificationMessage objects from OneSignal notifications by looking up a creator
 * delegate for each PushNotificationMessageType in a mutable dictionary. BuildMessage uses the
 * registered creator, or creates a DefaultPushNotificationMessage for an unregistered type. The
 * Set and Clear methods add, replace or remove creators in that dictionary.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Shared;
using OneSignalSDK.DotNet;


namespace SchoolApp.Base.PushNotifications.Messages
{
    public class PushNotificationMessageFactory : IPushNotificationMessageFactory
    {
        /// <summary>
        /// A public, reassignable field that starts with only the Default entry. ClearMappings
        /// swaps in a new instance, so a caller still holding the old dictionary will not see later
        /// changes.
        /// </summary>
        public Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> Mappings = new Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>>()
        {
            {PushNotificationMessageType.Default, DefaultNotification},
        };

        /// <summary>
        /// Each read of this property returns a new lambda that wraps the notification in a
        /// DefaultPushNotificationMessage. It serves both as the initial Default entry and as the
        /// fallback.
        /// </summary>
        private static Func<OSNotification, PushNotificationMessage> DefaultNotification
        {
            get
            {
                return (notification) =>
                {
                    return new DefaultPushNotificationMessage(notification);
                };
            }
        }

        public PushNotificationMessage BuildMessage(PushNotificationMessageType notificationType, OSNotification notification)
        {
            // Example: with only Default registered, a MenuPupilOverview type misses here and
            // still yields a DefaultPushNotificationMessage.
            if (Mappings.ContainsKey(notificationType))
            {
                return Mappings[notificationType].Invoke(notification);
            }
            else
            {
                return DefaultNotification.Invoke(notification);
            }
        }

        /// <summary>
        /// Dodanie mapowania dla określonego typu powiadomienia.
        /// </summary>
        public void SetMapping(PushNotificationMessageType notificationType, Func<OSNotification, PushNotificationMessage> creator)
        {
            Mappings[notificationType] = creator;
        }

        public void ClearMappings()
        {
            // Resets to the initial state of a single Default entry, dropping every mapping added
            // since.
            Mappings = new Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>>()
            {
                {PushNotificationMessageType.Default, DefaultNotification},
            };
        }

        /// <summary>
        /// Usunięcie mapowania powiadomienia.
        /// </summary>
        /// <param name="notificationTypeId">Typ powiadomienia.</param>
        public void ClearMapping(PushNotificationMessageType notificationTypeId)
        {
            // Even the Default entry can be removed, and BuildMessage then still produces a
            // default message through the fallback. Removing a key that is not present does
            // nothing.
            Mappings.Remove(notificationTypeId);
        }

        /// <summary>
        /// Merges the given mappings into the existing ones. Matching keys are overwritten and all
        /// others are kept, so nothing is cleared first.
        /// </summary>
        public void SetMappings(Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> mappings)
        {
            foreach (KeyValuePair<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> mapping in mappings)
            {
                Mappings[mapping.Key] = mapping.Value;
            }
        }
    }
}

/*
 * Holds the message mappings and handlers that PushNotificationsService.Configure installs.
 * Default is built lazily on first access and then shared. It is built from five configuration
 * objects, each adding its MapBase under its Type and one handler from HandlerBase.
 */
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApp.Base.PushNotifications
{
    public class PushNotificationsServiceConfiguration
    {
        private static PushNotificationsServiceConfiguration _Default;

        /// <summary>
        /// Readonly only stops reassignment; callers can still add entries, and doing so changes
        /// the shared Default instance.
        /// </summary>
        public readonly Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> MessagesMappings = new Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>>();
        public readonly IList<IPushNotificationHandler> MessageHandlers = new List<IPushNotificationHandler>();

        public static PushNotificationsServiceConfiguration Default
        {
            get
            {
                if (_Default == null)
                {
                    _Default = GetDefault();
                }

                return _Default;
            }
        }

        private static PushNotificationsServiceConfiguration GetDefault()
        {
            var result = new PushNotificationsServiceConfiguration();
            var configs = GetDefaultConfigs();
            foreach (var item in configs)
            {
                // Add throws ArgumentException if two configurations report the same Type, so each
                // Type may appear only once in the list below.
                result.MessagesMappings.Add(item.Type, item.MapBase);
                // HandlerBase is called once here, so the service gets one handler per
                // configuration.
                result.MessageHandlers.Add(item.HandlerBase());
            }

            return result;
        }

        private static List<IPushNotificationConfiguration> GetDefaultConfigs()
        {
            return new List<IPushNotificationConfiguration>()
            {
                new DefaultPushNotificationConfiguration(),
                new MenuPupilOverviewPushNotificationConfiguration(),
                new MessagePushNotificationConfiguration(),
                new NewsPushNotificationConfiguration(),
                new ClassNotificationPushNotificationConfiguration()
            }.ToList();
        }
    }
}

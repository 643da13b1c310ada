/*
 * Builds the registry that pairs each notification type with a mapper from a raw OSNotification to
 * its message, and collects the matching handlers. Default is built lazily from a fixed list of
 * configurations, each contributing its MapBase and HandlerBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Shared;

namespace SchoolApp.Base.PushNotifications
{
    public class PushNotificationsServiceConfiguration
    {
        static PushNotificationsServiceConfiguration _Default;

        public readonly Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> MessagesMappings;
        public readonly IList<IPushNotificationHandler> MessageHandlers;

        public PushNotificationsServiceConfiguration()
        {
            this.MessagesMappings = new Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>>();
            this.MessageHandlers = new List<IPushNotificationHandler>();
        }

        /// <summary>
        /// Built by GetDefault on first access and reused on later reads.
        /// </summary>
        public static PushNotificationsServiceConfiguration Default => _Default ??= GetDefault();

        static PushNotificationsServiceConfiguration GetDefault()
        {
            var result = new PushNotificationsServiceConfiguration();

            var configs = GetDefaultConfigs();
            foreach (var config in configs)
            {
                // Dictionary.Add throws ArgumentException if two configurations share a Type, so
                // each type can appear only once in the list.
                result.MessagesMappings.Add(config.Type, config.MapBase);
                // Handlers are kept in the same order as the configuration list below.
                result.MessageHandlers.Add(config.HandlerBase());
            }

            return result;
        }

        static List<IPushNotificationConfiguration> GetDefaultConfigs()
        {
            // Ten configurations; a new notification type must have its configuration added here
            // to be mapped and handled.
            var result = new List<IPushNotificationConfiguration>
            {
                new DefaultPushNotificationConfiguration(),
                new MenuPupilOverviewPushNotificationConfiguration(),
                new MessagePushNotificationConfiguration(),
                new NewsPushNotificationConfiguration(),
                new ClassNotificationPushNotificationConfiguration(),
                new PollPushNotificationConfiguration(),
                new PupilReportPushNotificationConfiguration(),
                new ChatMessagePushNotificationConfiguration(),
                new TimetablePushNotificationConfiguration(),
                new ClassMessagePushNotificationConfiguration(),
            };
            return result.ToList();
        }
    }
}

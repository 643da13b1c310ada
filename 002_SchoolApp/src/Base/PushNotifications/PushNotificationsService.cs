/*
 * Routes incoming App Center push notifications to subscribed handlers. For each event it reads
 * the notification type from custom data, chooses a handler, lets the message factory build a
 * typed message and passes that message to the handler as Received or Opened. Configure sets the
 * factory mappings and subscribes the configured handlers. Until a handler is subscribed, events
 * are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Push;
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Shared;

namespace SchoolApp.Base.PushNotifications
{
    public class PushNotificationsService : IPushNotificationsService
    {
        /// <summary>
        /// These custom data keys hold the type id, plus title and body texts that override the
        /// event's own Title and Message.
        /// </summary>
        private const string NotificationMessageTypeIdAdditionalDataKey = "notificationmessagetypeid";
        private const string NotificationTitleAdditionalDataKey = "notificationtitle";
        private const string NotificationMessageAdditionalDataKey = "notificationmessage";

        private readonly IPushNotificationMessageFactory _PushNotificationMessageFactory;
        private readonly List<IPushNotificationHandler> _Handlers = new List<IPushNotificationHandler>();

        public PushNotificationsService(IPushNotificationMessageFactory pushNotificationMessageFactory)
        {
            _PushNotificationMessageFactory = pushNotificationMessageFactory;
        }

        public void PushNotificationReceived(object sender, PushNotificationReceivedEventArgs e)
        {
            try
            {
                PushNotificationMessageType notificationType = PushNotificationMessageType.Default;

                if (e.CustomData.ContainsKey(NotificationMessageTypeIdAdditionalDataKey))
                {
                    var notificationTypeString = e.CustomData[NotificationMessageTypeIdAdditionalDataKey];

                    // Non-numeric text makes Convert.ToInt32 throw, and the catch drops the event.
                    // A number with no enum member, say 99, is still cast, then finds no handler
                    // and no mapping, so the Default handler and a DefaultPushNotificationMessage
                    // are used.
                    notificationType = (PushNotificationMessageType)Convert.ToInt32(notificationTypeString);
                }

                // When several handlers share a type (for example after calling Configure twice),
                // the most recently subscribed one is used.
                var handler = _Handlers.LastOrDefault(x => x.NotificationType == notificationType);

                if (handler == null)
                {
                    // Falls back to a Default handler; unlike the lookup above, this takes the
                    // earliest subscribed one.
                    handler = _Handlers.Where(x => x.NotificationType == PushNotificationMessageType.Default).FirstOrDefault();
                }

                if (handler != null)
                {
                    // This must be read before the overrides below, which can fill in Title. A
                    // null title sends the event as Opened, and any title sends it as Received.
                    var wasInBackground = e.Title == null;

                    if (e.CustomData.ContainsKey(NotificationTitleAdditionalDataKey))
                    {
                        e.Title = e.CustomData[NotificationTitleAdditionalDataKey];
                    }

                    if (e.CustomData.ContainsKey(NotificationMessageAdditionalDataKey))
                    {
                        e.Message = e.CustomData[NotificationMessageAdditionalDataKey];
                    }

                    var rawNotification = new OSNotification(e.Title, e.Message, e.CustomData);
                    var notification = _PushNotificationMessageFactory.BuildMessage(notificationType, rawNotification);

                    // The returned task is not awaited, so the catch only sees exceptions raised
                    // before the handler's first await.
                    handler.Process(notification, wasInBackground ? PushNotificationAction.Opened : PushNotificationAction.Received);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
        }

        public PushNotificationSubscription Subscribe(IPushNotificationHandler handler)
        {
            _Handlers.Add(handler);

            return new PushNotificationSubscription(handler);
        }

        public void Unsubscribe(PushNotificationSubscription subscription)
        {
            // List.Remove deletes one occurrence, so a handler subscribed twice stays subscribed
            // once.
            _Handlers.Remove(subscription.Handler);
        }

        public void Configure(PushNotificationsServiceConfiguration configuration)
        {
            // Mappings are reset, but handlers subscribed by earlier calls stay in the list.
            _PushNotificationMessageFactory.ClearMappings();
            _PushNotificationMessageFactory.SetMappings(configuration.MessagesMappings);

            foreach (IPushNotificationHandler item in configuration.MessageHandlers)
            {
                Subscribe(item);
            }
        }
    }
}

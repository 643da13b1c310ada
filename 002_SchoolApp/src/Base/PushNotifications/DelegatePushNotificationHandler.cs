/*
 * Adapts a plain async function into a typed push notification handler, so a configuration can
 * supply a static method instead of a handler subclass.
 */
using System;
using System.Threading.Tasks;

using SchoolApp.Shared;
using SchoolApp.Base.PushNotifications.Messages;

namespace SchoolApp.Base.PushNotifications
{
    public class DelegatePushNotificationHandler<TNotification> : PushNotificationHandler<TNotification> where TNotification : PushNotificationMessage
    {
        private readonly Func<TNotification, PushNotificationAction, Task> _Handler;

        public DelegatePushNotificationHandler(PushNotificationMessageType notificationType, Func<TNotification, PushNotificationAction, Task> handler) : base(notificationType)
        {
            _Handler = handler;
        }

        public override Task Process(TNotification notification, PushNotificationAction action)
        {
            // Returns the delegate's task unchanged; a null delegate given to the constructor
            // throws here.
            return _Handler(notification, action);
        }
    }
}

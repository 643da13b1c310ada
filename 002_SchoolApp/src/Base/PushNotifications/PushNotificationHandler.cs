/*
 * Base for handlers typed to one message class, carrying the notification type that the service
 * matches against when dispatching.
 */
using System.Threading.Tasks;

using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Shared;

namespace SchoolApp.Base.PushNotifications
{
    public abstract class PushNotificationHandler<TNotificationMessage> : IPushNotificationHandler where TNotificationMessage : PushNotificationMessage
    {
        public abstract Task Process(TNotificationMessage message, PushNotificationAction action);

        public PushNotificationMessageType NotificationType { get; }

        protected PushNotificationHandler(PushNotificationMessageType notificationType)
        {
            NotificationType = notificationType;
        }

        Task IPushNotificationHandler.Process(PushNotificationMessage message, PushNotificationAction action)
        {
            // A message of another class becomes null through the as cast, so the typed Process
            // then receives null.
            return Process(message as TNotificationMessage, action);
        }
    }
}

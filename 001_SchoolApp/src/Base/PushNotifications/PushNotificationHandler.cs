/*
 * Base for handlers bound to one message type: the type is fixed at construction, and the untyped
 * interface call is narrowed to the subclass's typed Process.
 */
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Shared;

namespace SchoolApp.Base.PushNotifications;

public abstract class PushNotificationHandler<TNotificationMessage> : IPushNotificationHandler
    where TNotificationMessage : PushNotificationMessage
{
    protected PushNotificationHandler(PushNotificationMessageType notificationType)
    {
        NotificationType = notificationType;
    }
    public PushNotificationMessageType NotificationType { get; }

    public abstract Task Process(TNotificationMessage message, PushNotificationAction action);

    Task IPushNotificationHandler.Process(PushNotificationMessage message, PushNotificationAction action)
    {
        // The `as` cast yields null for a message of another class, so the typed Process receives
        // null rather than an exception.
        return Process(message as TNotificationMessage, action);
    }
}

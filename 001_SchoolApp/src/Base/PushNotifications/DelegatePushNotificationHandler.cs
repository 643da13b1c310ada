/*
 * Adapts a lambda into a typed push-notification handler: the constructor stores the delegate, and
 * each Process call forwards the message and action to it and returns its task.
 */
using SchoolApp.Base.PushNotifications.Messages;

namespace SchoolApp.Base.PushNotifications;

public class DelegatePushNotificationHandler<TNotification> : PushNotificationHandler<TNotification> where TNotification : PushNotificationMessage
{
    /// <summary>
    /// Set once in the constructor; a null delegate is stored as given and fails only when Process
    /// is called.
    /// </summary>
    readonly Func<TNotification, PushNotificationAction, Task> _Handler;

    public DelegatePushNotificationHandler(SchoolApp.Shared.PushNotificationMessageType notificationType, Func<TNotification, PushNotificationAction, Task> handler) : base(notificationType)
    {
        _Handler = handler;
    }
    public override Task Process(TNotification notification, PushNotificationAction action)
    {
        return _Handler(notification, action);
    }
}

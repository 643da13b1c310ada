/*
 * Abstract base for a push-notification configuration: a subclass names one message type, maps raw
 * notifications to messages, and supplies the handler.
 */
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Shared;

namespace SchoolApp.Base.PushNotifications;

public abstract class BasePushNotificationConfiguration : IPushNotificationConfiguration
{
    public abstract SchoolApp.Shared.PushNotificationMessageType Type { get; set; }

    public abstract PushNotificationMessage MapBase(OSNotification rawNotification);

    public abstract IPushNotificationHandler HandlerBase();
}

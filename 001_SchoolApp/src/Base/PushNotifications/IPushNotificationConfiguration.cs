/*
 * Ties one PushNotificationMessageType to a mapping from a raw OSNotification to a message, and to
 * the handler that processes it.
 */
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Shared;
using System;

namespace SchoolApp.Base.PushNotifications
{
    public interface IPushNotificationConfiguration
    {
        PushNotificationMessageType Type { get; set; }
        PushNotificationMessage MapBase(OSNotification rawNotification);
        IPushNotificationHandler HandlerBase();
    }

    /// <summary>
    /// The generic form adds typed Map and Handler, while the base members let configurations with
    /// different T share one type.
    /// </summary>
    public interface IPushNotificationConfiguration<T>: IPushNotificationConfiguration where T : PushNotificationMessage
    {
        T Map(OSNotification rawNotification);
        DelegatePushNotificationHandler<T> Handler();
    }
}

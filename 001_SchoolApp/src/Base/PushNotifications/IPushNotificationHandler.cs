/*
 * Processes a push notification message of one type, told which event triggered it.
 */
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Shared;
using System.Threading.Tasks;

namespace SchoolApp.Base.PushNotifications
{
    public interface IPushNotificationHandler
    {
        PushNotificationMessageType NotificationType { get; }
        Task Process(PushNotificationMessage message, PushNotificationAction action);
    }

    /// <summary>
    /// Passed to Process to say whether the notification was received or opened.
    /// </summary>
    public enum PushNotificationAction
    {
        Received,
        Opened
    }
}

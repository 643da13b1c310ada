using System.Threading.Tasks;
using SchoolApp.Shared;
using SchoolApp.Base.PushNotifications.Messages;

namespace SchoolApp.Base.PushNotifications
{
    public interface IPushNotificationHandler
    {
        /// <summary>
        /// Tip notifikacija za koji se registrira ova instanca.
        /// </summary>
        PushNotificationMessageType NotificationType { get; }

        /// <summary>
        /// Called with Received on arrival and with Opened when the user taps the notification.
        /// </summary>
        Task Process(PushNotificationMessage message, PushNotificationAction action);
    }
}

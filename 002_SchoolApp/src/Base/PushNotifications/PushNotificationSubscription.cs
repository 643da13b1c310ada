/*
 * Handle returned by Subscribe; Unsubscribe removes the handler it holds from the service.
 */
namespace SchoolApp.Base.PushNotifications
{
    public class PushNotificationSubscription
    {
        public IPushNotificationHandler Handler { get; }

        public PushNotificationSubscription(IPushNotificationHandler handler)
        {
            Handler = handler;
        }
    }
}

/*
 * Wraps one push notification handler, set in the constructor and read-only afterwards.
 */
namespace SchoolApp.Base.PushNotifications
{
    public class PushNotificationSubscription
    {
        public IPushNotificationHandler Handler { get; }

        public PushNotificationSubscription(IPushNotificationHandler handler)
        {
            this.Handler = handler;
        }
    }
}

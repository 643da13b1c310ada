/*
 * Hooks an IPushNotificationsService's opened and received handlers into a OneSignal
 * XamarinBuilder, returning the builder for further chained setup.
 */
using Com.OneSignal.Abstractions;

namespace SchoolApp.Base.PushNotifications
{
    public static class PushNotificationsServiceExtensions
    {
        public static XamarinBuilder WireUpListeners(
            this XamarinBuilder builder, IPushNotificationsService service)
        {
            // If the builder or service is null, nothing is registered and the builder comes back
            // unchanged.
            if (builder == null || service == null)
            {
                return builder;
            }

            return builder
                .HandleNotificationOpened(service.NotificationOpened)
                .HandleNotificationReceived(service.NotificationReceived);
        }
    }
}

// Stand-in for the builder of OneSignal 3 (package Com.OneSignal, namespace Com.OneSignal.Abstractions):
// only the two listener hooks 001's PushNotificationsServiceExtensions calls; they hand the app's
// handlers to the events of OneSignal.Notifications.

using OneSignalSDK.DotNet.Core.Notifications;

namespace Com.OneSignal.Abstractions
{
    public class XamarinBuilder
    {
        public XamarinBuilder HandleNotificationOpened(EventHandler<NotificationClickedEventArgs> handler)
        {
            OneSignalSDK.DotNet.OneSignal.Notifications.Clicked += handler;
            return this;
        }

        public XamarinBuilder HandleNotificationReceived(EventHandler<NotificationWillDisplayEventArgs> handler)
        {
            OneSignalSDK.DotNet.OneSignal.Notifications.WillDisplay += handler;
            return this;
        }
    }
}

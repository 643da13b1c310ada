#nullable disable
using OneSignalSDK.DotNet.Core.Notifications;
using System.Linq;

namespace SchoolApp.Base.PushNotifications;


/// <summary>
/// Starts OneSignal and relays received notifications to subscribers. Keep the subscription that
/// Subscribe returns, because Unsubscribe takes that subscription, not the handler.
/// </summary>
public interface IPushNotificationsService
{
    /// <summary>
    /// The (sender, args) shape lets this attach directly as a handler for OneSignal's
    /// notification-clicked event.
    /// </summary>
    public void NotificationOpened(object sender, NotificationClickedEventArgs e);
    /// <summary>
    /// Same shape, for OneSignal's will-display event.
    /// </summary>
    public void NotificationReceived(object sender, NotificationWillDisplayEventArgs e);
    public void InitOneSignal();

    /// <summary>
    /// Subscribe to push notifications that the application has received.
    /// </summary>
    /// <param name="handler">The subscriber.</param>
    /// <returns>A push notification subscription.</returns>
    public PushNotificationSubscription Subscribe(IPushNotificationHandler handler);

    /// <summary>
    /// Unsubscribe from push notifications that the application has received.
    /// </summary>
    /// <param name="subscription">A push notification subscription.</param>
    public void Unsubscribe(PushNotificationSubscription subscription);

    /// <summary>
    /// Configures the <see cref="PushNotificationsService"/>.
    /// </summary>
    /// <param name="configuration">The configuration to configure the service with.</param>
    public void Configure(PushNotificationsServiceConfiguration configuration);
}

/*
 * Routes OneSignal notification events to registered handlers. InitOneSignal hooks the click and
 * will-display events, and Configure replaces the message factory's mappings and appends the
 * configured handlers to one shared list. On each event the type id is read from the
 * notification's additional data, the raw notification is copied into an OSNotification, the
 * factory builds a typed message, and the matching handler or handlers process it. Opening a
 * notification also records pending user, school and location changes on AccountManager before the
 * handler runs.
 */
using System.Diagnostics;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Resx;
using SchoolApp.Shared;
using SchoolApp.Synchronization;
using Mopups.Services;
using OneSignalSDK.DotNet;

namespace SchoolApp.Base.PushNotifications;

public class PushNotificationsService : IPushNotificationsService
{
    /// <summary>
    /// Additional-data key whose value is parsed as the numeric message type by
    /// GetNotificationType.
    /// </summary>
    const string NotificationMessageTypeIdAdditionalDataKey = "notificationmessagetypeid";
    const string NotificationTitleAdditionalDataKey = "notificationtitle";
    const string NotificationMessageAdditionalDataKey = "notificationmessage";

    readonly IPushNotificationMessageFactory _PushNotificationMessageFactory;
    /// <summary>
    /// Shared by Subscribe, Unsubscribe, Configure and both event handlers; the order of addition
    /// decides which handler wins on open.
    /// </summary>
    readonly List<IPushNotificationHandler> _Handlers = [];

    public PushNotificationsService(IPushNotificationMessageFactory pushNotificationMessageFactory)
    {
        _PushNotificationMessageFactory = pushNotificationMessageFactory;
    }

    /// <summary>
    /// Runs when the user taps a notification: exactly one handler is chosen, the message is built,
    /// account changes are recorded, and open popups are closed.
    /// </summary>
    public void NotificationOpened(object sender, OneSignalSDK.DotNet.Core.Notifications.NotificationClickedEventArgs e)
    {
        try
        {
            var notificationType = GetNotificationType(e.Notification);
            // When several handlers share a type (for example after calling Configure twice),
            // the most recently subscribed one is used.
            var handler = _Handlers.LastOrDefault(x => x.NotificationType == notificationType);
            // Fallback to the default handler.
            if (handler == null)
            {
                // Unlike the typed lookup above, the Default fallback takes the first registered
                // Default handler, not the last.
                handler = _Handlers.Where(x => x.NotificationType == PushNotificationMessageType.Default).FirstOrDefault();
            }

            if (handler != null)
            {
                var baseNotification = e.Notification;
                // Every additional-data value is turned into its string form; a notification
                // without additional data gets an empty dictionary so the factory never sees null.
                var oSNotification = new OSNotification(baseNotification.Title, baseNotification.Body,
                    baseNotification.AdditionalData?.ToDictionary(x => x.Key, y => y.Value.ToString()) ?? new System.Collections.Generic.Dictionary<string, string>());

                // The message may be null, which the checks below allow for; the handler is still
                // called with it.
                var notification = _PushNotificationMessageFactory.BuildMessage(notificationType, oSNotification);

                // sentry breadcrumb
                SentrySdk.AddBreadcrumb("NotificationOpened", "Event", "Custom",
                    new Dictionary<string, string>
                    {
                        { "pushNotificationMessage", notificationType.GetHashCode().ToString() }
                    });

                // Check whether the notification contains information about a change in UserID.
                if (notification != null && !string.IsNullOrEmpty(notification.UserID))
                {
                    // A user change is recorded when nobody is logged in or the notification names
                    // another user.
                    var userModel = AccountManager.Instance.CurrentUser;
                    if (userModel == null || userModel.ID != notification.UserID)
                        AccountManager.Instance.ChangedUserId = notification.UserID;
                }

                // Check whether the notification contains information about a change in SchoolID.
                if (notification != null && notification.SchoolID is > 0 && SchoolHelper.SchoolId != notification.SchoolID)
                    AccountManager.Instance.ChangedSchoolId = notification.SchoolID;

                // Check whether the notification contains information about a change in LocationID.
                if (notification != null && notification.LocationID is > 0)
                {
                    var userModel = AccountManager.Instance.CurrentUser;
                    // The negated property pattern is also true when CurrentUser is null, so a
                    // location change is then always recorded.
                    if (userModel is not { LocationID: var locationId } || locationId != notification.LocationID)
                        AccountManager.Instance.ChangedLocationId = notification.LocationID;
                }

                handler.Process(notification, PushNotificationAction.Opened);

                // Closing all popups lets the handler's navigation show on top; PopAllAsync is
                // started but not awaited.
                if (MopupService.Instance.PopupStack.Any())
                    MopupService.Instance.PopAllAsync();
            }

        }
        catch (System.Exception e2)
        {
            // Failures are written out and swallowed so an error in one notification never escapes
            // into the OneSignal event.
            Console.WriteLine(e2.StackTrace);
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
    }

    /// <summary>
    /// Runs before OneSignal shows a notification in the foreground; when handlers exist for its
    /// type, they take over and the system banner is suppressed.
    /// </summary>
    public void NotificationReceived(object sender, OneSignalSDK.DotNet.Core.Notifications.NotificationWillDisplayEventArgs e)
    {
        try
        {
            // While a popup is open, the notification is shown as a normal banner and no handler
            // runs.
            if (MopupService.Instance.PopupStack.Any())
            {
                e.Notification.display();
                return;
            }
            
            var notificationType = GetNotificationType(e.Notification);
            // All handlers of the exact type run here, with no Default fallback, so an unhandled
            // type is displayed by OneSignal as usual.
            var handlers = _Handlers.Where(x => x.NotificationType == notificationType).ToArray();
            if (handlers.Any())
            {
                e.PreventDefault();

                var baseNotification = e.Notification;
                // The same conversion as on open: additional-data values become strings, and
                // missing data becomes an empty dictionary.
                var oSNotification = new OSNotification((baseNotification as OneSignalSDK.DotNet.Core.Notifications.Notification)!.Title, (baseNotification as OneSignalSDK.DotNet.Core.Notifications.Notification)!.Body,
                    (baseNotification as OneSignalSDK.DotNet.Core.Notifications.Notification)!.AdditionalData?.ToDictionary(x => x.Key, y => y.Value.ToString()) ?? new System.Collections.Generic.Dictionary<string, string>());

                var notification = _PushNotificationMessageFactory.BuildMessage(notificationType, oSNotification);
                // sentry breadcrumb
                SentrySdk.AddBreadcrumb("NotificationReceived", "Event", "Custom",
                    new Dictionary<string, string>
                    {
                        { "pushNotificationMessage", notificationType.GetHashCode().ToString() }
                    });

                // Each handler's task is started in turn without awaiting, so handlers may
                // overlap.
                foreach (var handler in handlers)
                    handler.Process(notification, PushNotificationAction.Received);
            }
        }
        catch (Exception e2)
        {
            Console.WriteLine(e2.StackTrace);
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
    }

    /// <summary>
    /// For example additional data {"notificationmessagetypeid": "3"} gives
    /// (PushNotificationMessageType)3; a missing key gives Default, and a non-numeric value makes
    /// Convert.ToInt32 throw, which the calling event handler catches.
    /// </summary>
    PushNotificationMessageType GetNotificationType(OneSignalSDK.DotNet.Core.Notifications.Notification baseNotification)
    {
        var notificationType = PushNotificationMessageType.Default;
        if (baseNotification.AdditionalData != null && baseNotification.AdditionalData.ContainsKey(NotificationMessageTypeIdAdditionalDataKey))
            notificationType = (PushNotificationMessageType)Convert.ToInt32(baseNotification.AdditionalData[NotificationMessageTypeIdAdditionalDataKey].ToString());
        return notificationType;
    }

    /// <summary>
    /// Duplicates are not checked, so subscribing the same handler twice makes Received handlers
    /// run twice, while on open only the last one runs.
    /// </summary>
    public PushNotificationSubscription Subscribe(IPushNotificationHandler handler)
    {
        // Each call returns a new subscription wrapping the same handler instance, which
        // Unsubscribe uses to find it again.
        _Handlers.Add(handler);
        return new PushNotificationSubscription(handler);
    }

    public void Unsubscribe(PushNotificationSubscription subscription)
    {
        // List.Remove drops only the first matching entry, so a handler subscribed twice must be
        // unsubscribed twice.
        _Handlers.Remove(subscription.Handler);
    }

    /// <summary>
    /// Mappings are replaced, but handlers are only appended, so calling Configure again keeps the
    /// earlier handlers in the list.
    /// </summary>
    public void Configure(PushNotificationsServiceConfiguration configuration)
    {
        _PushNotificationMessageFactory.ClearMappings();
        _PushNotificationMessageFactory.SetMappings(configuration.MessagesMappings);
        
        foreach (var handler in configuration.MessageHandlers)
            Subscribe(handler);
    }
    
    /// <summary>
    /// Each call adds another subscription to both events, so calling it twice makes every event
    /// run twice.
    /// </summary>
    public void InitOneSignal()
    {
        OneSignal.Notifications.Clicked += NotificationOpened;
        OneSignal.Notifications.WillDisplay += NotificationReceived;
    }
}

// Stand-in for OneSignalSDK.DotNet (package OneSignalSDK.DotNet): push notifications. Nothing
// reaches a push service here: Initialize gives the device a subscription id and token as the push
// service would (the host may set its own with SetSubscription); the host (the phone stand-in)
// delivers a notification with Deliver, then Open when the user taps it; the app's handlers are the
// events of OneSignal.Notifications. Reset is a new app process.

using OneSignalSDK.DotNet.Core;
using OneSignalSDK.DotNet.Core.Debug;
using OneSignalSDK.DotNet.Core.Notifications;

namespace OneSignalSDK.DotNet
{
    public static class OneSignal
    {
        static NotificationsManager _Notifications = new NotificationsManager();
        static UserManager _User = new UserManager();

        public static IDebugManager Debug { get; } = new DebugManager();

        public static INotificationsManager Notifications => _Notifications;

        public static IUserManager User => _User;

        /// <summary>The app id given to Initialize; null before.</summary>
        public static string AppId { get; private set; }

        public static void Initialize(string appId)
        {
            AppId = appId;
            Log(LogLevel.INFO, $"Initialize({appId})");
            if (_User.Subscription.Id == null)
                SetSubscription(Guid.NewGuid().ToString(), Guid.NewGuid().ToString("N"));
        }

        #region Host side

        /// <summary>A new app process: no handlers, no app id, no subscription, an empty tray.</summary>
        public static void Reset()
        {
            _Notifications = new NotificationsManager();
            _User = new UserManager();
            AppId = null;
        }

        /// <summary>The device's push subscription, as the push service assigned it.</summary>
        public static void SetSubscription(string id, string token)
        {
            _User.Subscription.Set(id, token);
            Log(LogLevel.INFO, $"Push subscription {id}");
        }

        /// <summary>Whether the user allows notifications (what the permission prompt answers).</summary>
        public static void SetPermission(bool granted) => _Notifications.Permission = granted;

        /// <summary>
        /// A notification arrives while the app runs: the app's WillDisplay handlers see it first and
        /// may keep it from the notification tray.
        /// </summary>
        public static DisplayableNotification Deliver(string title, string body, IDictionary<string, object> additionalData = null)
        {
            var notification = new DisplayableNotification(Guid.NewGuid().ToString(), title, body, additionalData);
            _Notifications.Arrive(notification);
            return notification;
        }

        /// <summary>The user taps a delivered notification: the app's Clicked handlers run.</summary>
        public static void Open(Notification notification, string actionId = null)
        {
            _Notifications.Click(notification, actionId);
        }

        /// <summary>The notifications shown in the tray, oldest first.</summary>
        public static IReadOnlyList<Notification> Tray => _Notifications.Tray;

        #endregion

        internal static void Log(LogLevel level, string message)
        {
            if (level != LogLevel.NONE && Debug.LogLevel >= level)
                Console.Error.WriteLine($"[OneSignal {level}] {message}");
        }
    }

    class DebugManager : IDebugManager
    {
        public LogLevel LogLevel { get; set; } = LogLevel.WARN;
        public LogLevel AlertLevel { get; set; } = LogLevel.NONE;
    }

    class UserManager : IUserManager
    {
        public readonly PushSubscription Subscription = new PushSubscription();

        public IPushSubscription PushSubscription => Subscription;
    }

    class PushSubscription : IPushSubscription
    {
        public string Id { get; private set; }
        public string Token { get; private set; }

        public void Set(string id, string token)
        {
            Id = id;
            Token = token;
        }
    }

    class NotificationsManager : INotificationsManager
    {
        readonly List<Notification> _Tray = new List<Notification>();

        public bool Permission { get; set; } = true;

        public event EventHandler<NotificationWillDisplayEventArgs> WillDisplay;
        public event EventHandler<NotificationClickedEventArgs> Clicked;

        public IReadOnlyList<Notification> Tray
        {
            get { lock (_Tray) return _Tray.ToList(); }
        }

        public Task<bool> RequestPermissionAsync(bool fallbackToSettings)
        {
            OneSignal.Log(LogLevel.DEBUG, $"RequestPermissionAsync({fallbackToSettings}): {Permission}");
            return Task.FromResult(Permission);
        }

        public void Arrive(DisplayableNotification notification)
        {
            var args = new NotificationWillDisplayEventArgs(notification);
            WillDisplay?.Invoke(this, args);
            // Shown unless a handler prevented it; a handler may still show it with display().
            if (!args.IsPrevented)
                notification.display();
            if (notification.IsDisplayed)
            {
                lock (_Tray)
                    _Tray.Add(notification);
            }
        }

        public void Click(Notification notification, string actionId)
        {
            lock (_Tray)
                _Tray.Remove(notification);
            Clicked?.Invoke(this, new NotificationClickedEventArgs(notification, new NotificationClickResult(actionId)));
        }
    }
}

namespace OneSignalSDK.DotNet.Core
{
    using OneSignalSDK.DotNet.Core.Debug;
    using OneSignalSDK.DotNet.Core.Notifications;

    public interface IDebugManager
    {
        LogLevel LogLevel { get; set; }
        LogLevel AlertLevel { get; set; }
    }

    public interface IUserManager
    {
        IPushSubscription PushSubscription { get; }
    }

    public interface IPushSubscription
    {
        string Id { get; }
        string Token { get; }
    }

    public interface INotificationsManager
    {
        bool Permission { get; }
        event EventHandler<NotificationWillDisplayEventArgs> WillDisplay;
        event EventHandler<NotificationClickedEventArgs> Clicked;
        Task<bool> RequestPermissionAsync(bool fallbackToSettings);
    }
}

namespace OneSignalSDK.DotNet.Core.Debug
{
    public enum LogLevel
    {
        NONE,
        FATAL,
        ERROR,
        WARN,
        INFO,
        DEBUG,
        VERBOSE
    }
}

namespace OneSignalSDK.DotNet.Core.Notifications
{
    public class Notification
    {
        public Notification(string notificationId, string title, string body, IDictionary<string, object> additionalData)
        {
            NotificationId = notificationId;
            Title = title;
            Body = body;
            AdditionalData = additionalData;
        }

        public string NotificationId { get; }
        public string Title { get; }
        public string Body { get; }
        public IDictionary<string, object> AdditionalData { get; }
    }

    public interface IDisplayableNotification
    {
        void display();
    }

    public class DisplayableNotification : Notification, IDisplayableNotification
    {
        public DisplayableNotification(string notificationId, string title, string body, IDictionary<string, object> additionalData)
            : base(notificationId, title, body, additionalData)
        {
        }

        /// <summary>True once the notification is in the tray.</summary>
        public bool IsDisplayed { get; private set; }

        public void display() => IsDisplayed = true;
    }

    public class NotificationWillDisplayEventArgs : EventArgs
    {
        public NotificationWillDisplayEventArgs(DisplayableNotification notification)
        {
            Notification = notification;
        }

        public DisplayableNotification Notification { get; }

        public bool IsPrevented { get; private set; }

        /// <summary>Keeps the notification out of the tray.</summary>
        public void PreventDefault() => IsPrevented = true;
    }

    public class NotificationClickResult
    {
        public NotificationClickResult(string actionId)
        {
            ActionId = actionId;
        }

        public string ActionId { get; }
    }

    public class NotificationClickedEventArgs : EventArgs
    {
        public NotificationClickedEventArgs(Notification notification, NotificationClickResult result)
        {
            Notification = notification;
            Result = result;
        }

        public Notification Notification { get; }
        public NotificationClickResult Result { get; }
    }
}

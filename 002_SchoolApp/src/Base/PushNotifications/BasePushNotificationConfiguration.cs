/*
 * Lets each push notification type be described by one configuration object that turns a raw
 * OSNotification into a typed message and builds the handler for that message. The non-generic
 * base and IPushNotificationConfiguration expose untyped MapBase and HandlerBase, so
 * configurations for different message classes can sit in one list. The generic class implements
 * these by forwarding to its typed Map and Handler, and the type is fixed by each concrete
 * configuration's constructor.
 */
using SchoolApp.Base.PushNotifications;
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Shared;
using System;
using System.Threading.Tasks;
namespace SchoolApp.Base.PushNotifications
{
    public abstract class BasePushNotificationConfiguration : IPushNotificationConfiguration
    {
        public abstract PushNotificationMessageType Type { get; set; }
        public abstract PushNotificationMessage MapBase(OSNotification rawNotification);
        public abstract IPushNotificationHandler HandlerBase();
    }

    public abstract class BasePushNotificationConfiguration<T> : BasePushNotificationConfiguration, IPushNotificationConfiguration<T> where T : PushNotificationMessage
    {
        public abstract DelegatePushNotificationHandler<T> Handler();
        public abstract T Map(OSNotification rawNotification);

        public override PushNotificationMessageType Type { get; set; }

        public BasePushNotificationConfiguration(PushNotificationMessageType type)
        {
            Type = type;
        }
        /// <summary>
        /// The returned task completes once the action is posted to the Android main looper. The
        /// action itself runs later on the main thread, so callers cannot await its work.
        /// </summary>
        protected static async Task InvokeUISafe(Action process)
        {
            await Task.Run(() =>
            {
                using (Android.OS.Handler handler = new Android.OS.Handler(Android.OS.Looper.MainLooper))
                {
                    handler.Post(process);
                }
            });
        }

        public override PushNotificationMessage MapBase(OSNotification rawNotification)
        {
            return (PushNotificationMessage)Map(rawNotification);
        }

        public override IPushNotificationHandler HandlerBase()
        {
            return Handler();
        }
    }

    public interface IPushNotificationConfiguration
    {
        PushNotificationMessageType Type { get; set; }
        PushNotificationMessage MapBase(OSNotification rawNotification);

        IPushNotificationHandler HandlerBase();
    }

    public interface IPushNotificationConfiguration<T> where T : PushNotificationMessage
    {
        PushNotificationMessageType Type { get; set; }
        T Map(OSNotification rawNotification);

        DelegatePushNotificationHandler<T> Handler();
    }
}

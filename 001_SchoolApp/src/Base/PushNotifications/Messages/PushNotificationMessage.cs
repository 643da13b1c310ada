/*
 * Turns a notification into typed fields. The base message copies the title and text and reads the
 * optional LocationID, UserID and SchoolID entries from custom data; subclasses add their own
 * keys. OSNotification is a plain holder for those three inputs.
 */
using OneSignalSDK.DotNet.Core.Notifications;

namespace SchoolApp.Base.PushNotifications.Messages
{
    public abstract class PushNotificationMessage
    {
        public OSNotification RawNotification { get; }

        protected PushNotificationMessage(OSNotification notification)
        {
            RawNotification = notification;
            Title = notification.Title;
            Body = notification.Message;
            // Numeric ids use TryParse, so a missing or non-numeric value leaves them null; for
            // example LocationID "12" gives 12, while SchoolID "x" stays null. CustomData must not
            // be null, because ContainsKey is called on it.
            if (notification.CustomData.ContainsKey("LocationID")
                && int.TryParse(notification.CustomData["LocationID"], out var locId))
            {
                LocationID = locId;
            }
            // UserID is kept as text without parsing.
            if (notification.CustomData.ContainsKey("UserID"))
            {
                UserID = notification.CustomData["UserID"];
            }
            if (notification.CustomData.ContainsKey("SchoolID")
                && int.TryParse(notification.CustomData["SchoolID"], out var schoolId))
            {
                SchoolID = schoolId;
            }
        }

        public string Title { get; }
        public string Body { get; }
        public int? LocationID { get; set; }
        public string UserID { get; set; }
        public int? SchoolID { get; set; }
    }

    public class OSNotification
    {
        public OSNotification(string title, string message, IDictionary<string, string> customData)
        {
            Title = title;
            Message = message;
            CustomData = customData;
        }
        public string Title { get; }
        public string Message { get; }

        public IDictionary<string, string> CustomData { get; }
    }
}

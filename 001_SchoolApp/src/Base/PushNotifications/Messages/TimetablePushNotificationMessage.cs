/*
 * Defines the timetable message, which adds TimetableId and TimetableType from custom data to the
 * base fields.
 */
using OneSignalSDK.DotNet.Core.Notifications;
using Mopups.Services;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using PushNotification = SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Pages.AppMain;
using SchoolApp.Synchronization;
using SchoolApp.Resx;

namespace SchoolApp.Base.PushNotifications.Messages
{
    public class TimetablePushNotificationMessage : PushNotificationMessage
    {
        public TimetablePushNotificationMessage(OSNotification notification) : base(notification)
        {
            // An absent key leaves either value at 0. A present value goes through int.Parse,
            // which throws on non-numeric text, unlike the base constructor's TryParse.
            if (notification.CustomData.ContainsKey("TimetableId"))
                TimetableId = int.Parse(notification.CustomData["TimetableId"]);
            if (notification.CustomData.ContainsKey("TimetableType"))
                TimetableType = int.Parse(notification.CustomData["TimetableType"]);
        }

        public int TimetableId { get; }

        public int TimetableType { get; }
    }
}

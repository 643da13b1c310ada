/*
 * Defines the notification data the push handlers work with. OSNotification holds a title, message
 * text and string key-value custom data. PushNotificationMessage copies the title and message into
 * Title and Body and keeps the raw notification, whose CustomData subclasses read their ids from.
 */
using System.Collections.Generic;
using SchoolApp.Shared;
using Xamarin.Forms;
// ReSharper disable UnusedMember.Local

namespace SchoolApp.Base.PushNotifications.Messages
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public abstract class PushNotificationMessage
    {
        public OSNotification RawNotification { get; }

        protected PushNotificationMessage(OSNotification notification)
        {
            RawNotification = notification;

            Title = notification.Title;
            Body = notification.Message;
        }

        public string Title { get; }
        public string Body { get; }
    }
    
    public class OSNotification
    {
        public OSNotification(string title, string message, IDictionary<string, string> customData)
        {
            this.Title = title;
            this.Message = message;
            this.CustomData = customData;
        }
        
        public string Title { get; }
        public string Message { get; }
        public IDictionary<string, string> CustomData { get; }
    }
}

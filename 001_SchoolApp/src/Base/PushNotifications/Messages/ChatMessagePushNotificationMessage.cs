/*
 * Chat notification message that reads MessageId and ChatId from the notification's custom data. A
 * missing key leaves the value at 0. A present value is parsed with int.Parse, so "42" gives 42
 * and non-numeric text throws.
 */
namespace SchoolApp.Base.PushNotifications.Messages;

using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Pages.AppMain;
using SchoolApp.Shared;
using SchoolApp.Synchronization;

public class ChatMessagePushNotificationMessage: PushNotificationMessage
{

    public ChatMessagePushNotificationMessage(OSNotification notification) : base(notification)
    {
        if (notification.CustomData.ContainsKey("MessageId"))
        {
            this.MessageId =  int.Parse(notification.CustomData["MessageId"]);
        }
        
        if (notification.CustomData.ContainsKey("ChatId"))
        {
            this.ChatId =  int.Parse(notification.CustomData["ChatId"]);
        }
    }

    public int MessageId { get; }

    public int ChatId { get; }
}

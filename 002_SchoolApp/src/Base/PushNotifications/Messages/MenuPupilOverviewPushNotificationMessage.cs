/*
 * Message for the menu pupil overview type, carrying an optional ClassId read from custom data.
 */
namespace SchoolApp.Base.PushNotifications.Messages
{
    using SchoolApp.Base.EventTracking;


    public class MenuPupilOverviewPushNotificationMessage : PushNotificationMessage
    {
        public MenuPupilOverviewPushNotificationMessage(OSNotification notification)
            : base(notification)
        {
            // A missing key leaves ClassId at 0; non-numeric text throws.
            if (notification.CustomData.ContainsKey(nameof(ClassId)))
            {
                ClassId = int.Parse(notification.CustomData[nameof(ClassId)]);
            }
        }

        public int ClassId { get; }
    }
}

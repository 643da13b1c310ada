/*
 * A user notification is either general or an email send.
 */
namespace SchoolApp.Models
{
    public enum UserNotificationType { GeneralNotification, SendEmail }
}

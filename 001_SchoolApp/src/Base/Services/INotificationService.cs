/*
 * Exposes one call that resets the notification number.
 */
namespace SchoolApp.Base.Services
{
    public interface INotificationService
    {
        void ResetNotificationNumber();
    }
}

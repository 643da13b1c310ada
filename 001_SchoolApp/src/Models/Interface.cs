/*
 * Contracts for a platform device identifier and for exiting the app.
 */
namespace SchoolApp.models
{
    public interface IDeviceID
    {
        string GetIdentifier();
    }

    public interface IAppExit
    {
        void Exit();
    }
}

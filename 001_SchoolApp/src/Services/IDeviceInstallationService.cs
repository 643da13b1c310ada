/*
 * Contract for device push-notification registration: it holds a token, reports support, and
 * builds a DeviceInstallation for a set of tags.
 */
using SchoolApp.models;

namespace SchoolApp.Services
{
    public interface IDeviceInstallationService
    {
        string Token { get; set; }
        bool NotificationsSupported { get; }
        string GetDeviceId();
        DeviceInstallation GetDeviceInstallation(params string[] tags);
    }
}

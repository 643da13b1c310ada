using SchoolApp.models;

[assembly: Dependency(typeof(SchoolApp.includes.DeviceID))]
[assembly: Dependency(typeof(SchoolApp.includes.AppExit))]

namespace SchoolApp.includes
{
    /// <summary>The device id the "AS" pages send: the id this install keeps in Preferences.</summary>
    public class DeviceID : IDeviceID
    {
        public string GetIdentifier()
        {
            return models.IDeviceInfo.Getmy_asid();
        }
    }

    public class AppExit : IAppExit
    {
        public void Exit()
        {
            Application.Current.Quit();
        }
    }
}

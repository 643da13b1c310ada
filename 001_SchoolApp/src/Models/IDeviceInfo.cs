/*
 * Static helpers for device identity: the device model name, and an app identifier that is created
 * once and kept in Preferences.
 */
using System;

namespace SchoolApp.models
{
    public class IDeviceInfo
    {
        public static string device()
        {
            return DeviceInfo.Model;
        }

        public static string Getmy_asid()
        {
            // A GUID is generated only when none is stored, so later calls return the same value.
            var my_asid = Preferences.Get("my_asid", string.Empty);
            if (string.IsNullOrWhiteSpace(my_asid))
            {
                my_asid = Guid.NewGuid().ToString();
                Preferences.Set("my_asid", my_asid);
            }
            return my_asid;
        }
    }
}

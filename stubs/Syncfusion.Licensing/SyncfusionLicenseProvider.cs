// Stand-in for Syncfusion.Licensing's SyncfusionLicenseProvider: takes the key the app registers and
// validates nothing (no key is made or checked here).
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static string registeredKey;

        public static void RegisterLicense(string licenseKey)
        {
            registeredKey = licenseKey;
        }
    }
}

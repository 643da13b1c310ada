/*
 * Holds the app's version string as a mutable static field.
 */
namespace SchoolApp.includes
{
    class AppVersion
    {
        public AppVersion()
        {
        }

        public static string Version_no = "1.0.0.3";
    }
}

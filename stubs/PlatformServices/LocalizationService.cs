// Stand-in for the platform LocalizationService that MauiProgram registers (no file of it exists):
// keeps the app's culture in the process's current cultures.
using System.Globalization;
using System.Threading;
using SchoolApp.Base.Localization;

namespace SchoolApp.Platforms.Services
{
    public class LocalizationService : ILocalizationService
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }

        /// <summary>
        /// Sets the culture of this thread and of threads started later.
        /// </summary>
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
        }
    }
}

/*
 * Exposes a single query for the culture the app currently uses.
 */
using System.Globalization;

namespace SchoolApp.Base.Localization
{
    public interface ICurrentLocaleProvider
    {
        CultureInfo GetCurrentCultureInfo();
    }
}

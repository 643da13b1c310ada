/*
 * Pairs reading the current culture with replacing it through SetLocale.
 */
using System.Globalization;

namespace SchoolApp.Base.Localization
{
    public interface ILocalizationService
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}

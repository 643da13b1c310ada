/*
 * Pairs a CultureInfo getter with SetLocale, which takes a CultureInfo to apply.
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

/*
 * Contract with one method that returns a CultureInfo; implementations decide which culture it is.
 */
using System.Globalization;

namespace SchoolApp.Base.Localization
{
    public interface ICurrentLocaleProvider
    {
        CultureInfo GetCurrentCultureInfo();
    }
}

/*
 * Exposes the AddToWorkshop resource text as a static property for XAML use.
 */
using SchoolApp.Resx;

namespace SchoolApp.Base.Localization
{
    public class LocalizationHelper
    {
        public static string AddToWorkshop => ResourceStrings.AddToWorkshop;
    }
}

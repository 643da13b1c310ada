/*
 * Returns the constant resource key "MediumFontFamily" without reading the dictionary it is called
 * on.
 */
using Microsoft.Maui.Controls;

namespace SchoolApp.Base.Helpers
{
    public static class ResourceExtensions
    {
        public static string MediumFontFamily(this ResourceDictionary dic)
        {
            return "MediumFontFamily";
        }
    }
}

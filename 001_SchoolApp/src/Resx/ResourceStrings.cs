/*
 * Exposes named resource strings as static properties, as produced by the strongly typed resource
 * builder. Each getter asks ResourceManager for the key that matches its property name.
 */
namespace SchoolApp.Resx
{
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    internal partial class ResourceStrings
    {
        public static string Add
        {
            get
            {
                // The property name is used as the lookup key, and resourceCulture selects which
                // localized text is returned.
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }

        public static string Filter
        {
            get
            {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }

        public static string AddOnlyToCurrentLesson
        {
            get
            {
                return ResourceManager.GetString("AddOnlyToCurrentLesson", resourceCulture);
            }
        }
    }
}

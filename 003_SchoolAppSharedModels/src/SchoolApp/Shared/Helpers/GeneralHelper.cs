/*
 * Holds one shared constant, POLICY_URL, the fixed address of a PDF policy document.
 */
namespace SchoolApp.Shared.Helpers
{
    public static class GeneralHelper
    {
        public const string POLICY_URL = "https://portal.example/assets/%D0%9F%D0%BE%D0%BB%D1%96%D1%82%D0%B8%D0%BA%D0%B0%20%D0%BA%D0%BE%D0%BD%D1%84%D1%96%D0%B4%D0%B5%D0%BD%D1%86%D1%96%D0%B9%D0%BD%D0%BE%D1%81%D1%82%D1%96.pdf";
    }
}

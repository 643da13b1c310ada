using Microsoft.Maui.Controls;

namespace SchoolApp.Base.Helpers
{
    public static class NavigationPageExtensions
    {
        /// <summary>
        /// Gets the current page.
        /// </summary>
        /// <param name="page">Current page.</param>
        /// <returns>The current page.</returns>
        public static Microsoft.Maui.Controls.Page GetCurrentPage(this NavigationPage page)
        {
            // Descends through nested NavigationPages, so the innermost page is returned rather
            // than an inner NavigationPage.
            return page.CurrentPage is NavigationPage navigationPage ? navigationPage.GetCurrentPage() : page.CurrentPage;
        }

        /// <summary>
        /// Gets the root page.
        /// </summary>
        /// <param name="page">Navigation page.</param>
        /// <returns>The root page.</returns>
        public static Microsoft.Maui.Controls.Page GetRootPage(this NavigationPage page)
        {
            // Descends through nested NavigationPages the same way to find the innermost root.
            return page.RootPage is NavigationPage navigationPage ? navigationPage.GetRootPage() : page.RootPage;
        }
    }
}

using Mopups.Pages;
using Mopups.Services;
using Sentry;

namespace SchoolApp.Base.Popups
{
    /// <summary>
    /// A static class for managing popup navigation in a .NET MAUI application using Mopups.
    /// </summary>
    public static class PopupPageNavigation
    {
        // A flag to indicate if navigation is currently in progress.
        private static bool _isNavigating;

        /// <summary>
        /// Asynchronously navigates to a popup page.
        /// </summary>
        /// <typeparam name="TPage">The type of the popup page being navigated to.</typeparam>
        /// <param name="page">The popup page instance to navigate to.</param>
        /// <returns>A Task representing the asynchronous operation.</returns>
        public static async Task NavigateAsync<TPage>(TPage page) where TPage : PopupPage
        {
            // A call made while a push is still running is dropped, not queued, and its page is
            // never shown.
            if (_isNavigating)
            {
                return; // Prevent navigation if another navigation is already in progress.
            }

            try
            {
                // Indicate that navigation is in progress to prevent multiple simultaneous navigations.
                _isNavigating = true;

                // The flag covers only the push itself; once PushAsync finishes it clears, so an
                // open popup does not block the next one.
                await MopupService.Instance.PushAsync(page, animate: true); // Navigate to the popup page with animation.
            }
            catch (Exception ex)
            {
                // Failures are reported and swallowed, so awaiting callers never see them.
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                // Reset the navigation flag to allow for future navigation.
                _isNavigating = false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether navigation is currently in progress.
        /// </summary>
        public static bool IsNavigating => _isNavigating;
    }
}

/*
 * Shows a loading dialog with a black mask when created, and hides it through SafeHideAsync or
 * Dispose, whichever runs first. Every dialog call swallows its exceptions, so showing or hiding
 * never breaks the caller.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.Maui.Devices;
using Sentry;
using SchoolApp.Resx;

namespace SchoolApp.Base.Helpers
{
    public class BusyViewModelHelper : System.IDisposable
    {
        /// <summary>
        /// True only after ShowLoading returned without throwing; while it is false, neither hide
        /// method calls HideLoading, so the dialog is hidden at most once.
        /// </summary>
        private bool _isShowing;

        public BusyViewModelHelper()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ResourceStrings.Loading, MaskType.Black);
                _isShowing = true;
            }
            catch { }
        }

        public async Task SafeHideAsync()
        {
            if (_isShowing)
            {
                try
                {
                    UserDialogs.Instance.HideLoading();
                    _isShowing = false;

                    // On iOS the awaitable hide resumes the caller 600 ms after HideLoading;
                    // Dispose has no such wait.
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                        await Task.Delay(600);
                }
                catch { }
            }
        }

        public void Dispose()
        {
            if (_isShowing)
            {
                try
                {
                    UserDialogs.Instance.HideLoading();
                    _isShowing = false;
                }
                catch { }
            }
        }
    }
}

/*
 * Binds the popup to the given view model and shows the file list only when file display is on and
 * files exist. Links leaving the page's own URL open through RestServiceClient.OpenUrlAsync
 * instead of inside the web view.
 */
using SchoolApp.Base.Controls.Buttons;
using SchoolApp.Base.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Helpers;
using System;
using System.Linq;

namespace SchoolApp.Base.Popups
{
    public partial class WebViewPopupPage
    {
        public WebViewPopupPage(WebViewViewModel model)
        {
            InitializeComponent();
            BindingContext = model;
            // A null or empty Files list hides the file list even when ShowFiles is true.
            if (model.ShowFiles && model.Files != null && model.Files.Any())
            {
                ScrollViewFileList.IsVisible = true;
            }
            else
            {
                ScrollViewFileList.IsVisible = false;
            }
            this.WebView.Navigating += async (s, e) =>
            {
                // Only URLs starting with "http" (so "https" too) other than WebPageURL are
                // intercepted, so the initial page load still proceeds.
                if (e.Url.StartsWith("http") && e.Url != model.WebPageURL)
                {
                    // Cancel is set before the await because the handler returns to the web view
                    // at its first await.
                    e.Cancel = true;
                    try
                    {
                        await RestServiceClient.OpenUrlAsync(e.Url);
                    }
                    catch (Exception)
                    {
                    }
                }
            };
        }
    }
}

/*
 * Hosts a web view that shows a page from the REST server, under a header bar with an optional
 * toolbar, back button and filter picker. The constructor copies the culture cookie, the time zone
 * cookie when one exists, and the token cookie into the web view, each with the REST host as its
 * domain. It shows a no-connection label when the connection check fails or the web view reports
 * no connection. Derived pages call SetUrl to load an address. The stored address lets both
 * navigation handlers send other http links to RestServiceClient.OpenUrlAsync. The header back
 * button and the hardware back button both check the bound BasePageModel for unsaved changes
 * before popping the app's NavigationPage.
 */
using Acr.UserDialogs;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Application = Microsoft.Maui.Controls.Application;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Controls.Buttons;
using SchoolApp.Base.Controls.Network;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Locks;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models.PickerModels;
using SchoolApp.Resx;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SchoolApp.Base.Page
{
    public partial class BaseWebPage : ContentPage, INavigatePage
    {
        /// <summary>
        /// Keeps the filter picker from opening twice when ChangeHeaderFilterCommand fires again
        /// while a picker is already showing.
        /// </summary>
        private PreventMultipleOpenLock _PreventMultipleOpenLock;

        /// <summary>
        /// Raised by BasePageGrid_SizeChanged with the recomputed BaseContentHeight, so subscribers
        /// can size their content to the space below the header.
        /// </summary>
        public Action<double> BaseContentHeightChanged;
        /// <summary>
        /// Full address loaded by SetUrl; navigation targets equal to this string stay in the web
        /// view, and other http targets are opened through RestServiceClient.
        /// </summary>
        private string _Url;

        /// <summary>
        /// Lets derived pages put their own view inside the header container.
        /// </summary>
        public View HeaderInnerContent
        {
            get { return HeaderContainer.Content; }
            set { HeaderContainer.Content = value; }
        }

        public double BaseContentHeight
        {
            get
            {
                // Height left for content below both header rows, e.g. a 800 grid with a 60 header
                // base and a 40 header container gives 700; it is only meaningful after layout has
                // sized all three.
                return this.PageGrid.Height - this.GridHeaderBase.Height - this.HeaderContainer.Height;
            }
        }

        public bool CancelsTouchesInView = true;
        public BaseWebPage()
        {
            InitializeComponent();

            //Adjust page to IOs display zone: https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/safe-area
            On<iOS>().SetUseSafeArea(true);
            NavigationPage.SetHasNavigationBar(this, false);
            // The header binds to the page itself, so PageHeader, ShowBackButton and the commands
            // resolve against this page while the page's BindingContext can be a page model.
            GridHeaderBase.BindingContext = this;
            // New Cookie objects are built with Domain set to the REST host so the web view sends
            // them to that host; the culture and token cookies are read without a null check, so
            // BaseExchangeService must hold them before the page is created.
            var webViewCookies = new List<System.Net.Cookie>();

            webViewCookies.Add(new System.Net.Cookie()
            {
                Expires = BaseExchangeService.CultureCookie.Expires,
                Name = BaseExchangeService.CultureCookie.Name,
                Value = BaseExchangeService.CultureCookie.Value,
                Domain = RestServiceClient.GetHost(),
            });

            // The time zone cookie exists only once the user has chosen a time zone.
            if (BaseExchangeService.TimeZoneCookie != null)
            {
                webViewCookies.Add(new System.Net.Cookie()
                {
                    Expires = BaseExchangeService.TimeZoneCookie.Expires,
                    Name = BaseExchangeService.TimeZoneCookie.Name,
                    Value = BaseExchangeService.TimeZoneCookie.Value,
                    Domain = RestServiceClient.GetHost(),
                });
            }

            webViewCookies.Add(new System.Net.Cookie()
            {
                Expires = BaseExchangeService.TokenCookie.Expires,
                Name = BaseExchangeService.TokenCookie.Name,
                Value = BaseExchangeService.TokenCookie.Value,
                Domain = RestServiceClient.GetHost(),
            });

            // Cookies are handed over before SetUrl sets any source, so the first request can
            // carry them.
            webView.CookieList = webViewCookies;
            webView.OnNoInternetConnection = OnNoInternetConnection;

            // The message is shown on every failed check; on failure the web view is hidden in
            // favour of the no-connection label.
            if (!RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, alwaysShowMessage: true, resource: "BaseWebPage"))
            {
                OnNoInternetConnection();
            }

            _PreventMultipleOpenLock = new PreventMultipleOpenLock();
        }

        protected override void OnAppearing()
        {
            // The back button appears only when MainPage is a NavigationPage with more than one
            // page and this page is not its root; with a stack count of 1 it stays hidden, and
            // nothing here hides it again.
            NavigationPage navigationPage = Application.Current.MainPage as NavigationPage;
            if (navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1 && navigationPage.GetRootPage() != this)
            {
                this.ShowBackButton = true;
            }

            // Refreshes the network indicator each time the page appears.
            NetworkView.Refresh();
        }

        /// <summary>
        /// Optional callback run after the base disappearing logic.
        /// </summary>
        public Action DisappearingAction { get; set; }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (this.DisappearingAction != null)
            {
                DisappearingAction();
            }
        }

        /// <summary>
        /// Hardware back with unsaved changes asks first and returns true so the system does not
        /// pop the page; Yes then saves, and the pop happens only after the user answers No.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Pages whose BindingContext is not a BasePageModel, or that have nothing to save,
            // fall through to the default back behaviour.
            BasePageModel basePageModel = BindingContext as BasePageModel;
            if (basePageModel != null)
            {
                if (basePageModel.IsSaveEnabled || basePageModel.IsSaveButtonEnabled)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        var confirmConfig = new ConfirmConfig()
                        {
                            CancelText = ResourceStrings.No,
                            OkText = ResourceStrings.Yes,
                            Message = ResourceStrings.WouldYouLikeToSaveChanges,
                            Title = ResourceStrings.UnsavedChanges
                        };

                        // Answering Yes saves and keeps the user on the page; No leaves without
                        // saving.
                        if (await UserDialogs.Instance.ConfirmAsync(confirmConfig))
                        {
                            basePageModel.SaveCommand.Execute(null);
                        }
                        else if (Application.Current.MainPage is NavigationPage)
                        {
                            await (Application.Current.MainPage as NavigationPage).PopAsync();
                        }
                    });
                    // Returning true stops the system pop at once; the dialog runs later on the
                    // main thread and decides whether to pop.
                    return true;
                }
            }

            return base.OnBackButtonPressed();
        }

        protected void SetUrl(string url)
        {
            // Built from the server root R and a relative path, e.g. "news" gives "R/news"; Source
            // and Uri get the same string.
            _Url = RestServiceClient.GetRestServerURL() + "/" + url;
            this.webView.Source = RestServiceClient.GetRestServerURL() + "/" + url;
            this.webView.Uri = RestServiceClient.GetRestServerURL() + "/" + url;

            // Removing before adding keeps exactly one Navigating subscription when SetUrl is
            // called more than once.
            this.webView.Navigating -= this.WebView_Navigating;
            this.webView.Navigating += this.WebView_Navigating;

            // This second hook only opens external links and cancels nothing, unlike
            // WebView_Navigating.
            this.webView.OnCustomNavigating = this.WebViewNavigating;
        }

        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // "http" also matches "https"; the comparison is exact, so any other form of the page
            // address counts as an external link.
            if (e.Url.StartsWith("http") && e.Url != _Url)
            {
                // Set before the await: the web view reads the flag when the handler returns.
                e.Cancel = true;

                await OpenUrl(e.Url);
            }
        }

        private async void WebViewNavigating(string url)
        {
            if (url.StartsWith("http") && url != _Url)
            {
                await OpenUrl(url);
            }
        }

        private async System.Threading.Tasks.Task OpenUrl(string url)
        {
            try
            {
                // Any exception from opening the link is caught and discarded, so a failed open
                // leaves the web view on its current page.
                await RestServiceClient.OpenUrlAsync(url);
            }
            catch (Exception)
            {
            }
        }

        private void OnNoInternetConnection()
        {
            // Swaps the web view for the no-connection label; neither is switched back in this
            // class.
            this.webView.IsVisible = false;
            this.lbNoInternetConnection.IsVisible = true;
        }

        /// <summary>
        /// Header text, label, image and back-button flag are bindable so the page XAML and derived
        /// pages can set them.
        /// </summary>
        public static readonly BindableProperty PageHeaderProperty =
            BindableProperty.Create(nameof(PageHeader), typeof(string), typeof(BaseWebPage), null, BindingMode.OneWay);

        public static readonly BindableProperty PageHeaderLabelProperty =
            BindableProperty.Create(nameof(PageHeaderLabel), typeof(string), typeof(BaseWebPage), null, BindingMode.OneWay);

        // The toolbar starts hidden; it shows once commands are set.
        public static readonly BindableProperty TopMenuCommandsProperty =
            BindableProperty.Create(nameof(TopMenuCommands), typeof(List<TopMenuCommand>), typeof(BaseWebPage), null, propertyChanged: (bindable, oldValue, newValue) =>
            {
                var basePage = (BaseWebPage)bindable;
                // Only a non-empty list shows the toolbar; setting null or an empty list later
                // leaves its visibility unchanged.
                if (newValue is List<TopMenuCommand> commands && commands.Count > 0)
                {
                    basePage.MenuToolbar.IsVisible = true;
                }
            });

        public static readonly BindableProperty PageHeaderImageSourceProperty =
            BindableProperty.Create(nameof(PageHeaderImageSource), typeof(string), typeof(BaseWebPage), null, BindingMode.OneWay);

        public static readonly BindableProperty ShowBackButtonProperty =
            BindableProperty.Create(nameof(ShowBackButton), typeof(bool), typeof(BaseWebPage), false);

        /// <summary>
        /// Picker model shown by ChangeHeaderFilterCommand; it stays null until a derived page or
        /// binding sets it.
        /// </summary>
        public static readonly BindableProperty FilterModelProperty =
            BindableProperty.Create(nameof(FilterModel), typeof(BaseFilterPickerModel), typeof(BaseWebPage));

        public string PageHeader
        {
            get { return (string)GetValue(PageHeaderProperty); }
            set { SetValue(PageHeaderProperty, value); }
        }

        public string PageHeaderLabel
        {
            get { return (string)GetValue(PageHeaderLabelProperty); }
            set { SetValue(PageHeaderLabelProperty, value); }
        }

        public List<TopMenuCommand> TopMenuCommands
        {
            get { return (List<TopMenuCommand>)GetValue(TopMenuCommandsProperty); }
            set { SetValue(TopMenuCommandsProperty, value); }
        }

        public string PageHeaderImageSource
        {
            get { return (string)GetValue(PageHeaderImageSourceProperty); }
            set { SetValue(PageHeaderImageSourceProperty, value); }
        }

        public bool ShowBackButton
        {
            get { return (bool)GetValue(ShowBackButtonProperty); }
            set { SetValue(ShowBackButtonProperty, value); }
        }

        public BaseFilterPickerModel FilterModel
        {
            get { return (BaseFilterPickerModel)GetValue(FilterModelProperty); }
            set { SetValue(FilterModelProperty, value); }
        }

        public ICommand BackCommand
        {
            get
            {
                // Each read returns a new Command wrapping OnBack.
                return new Command(OnBack);
            }
        }

        public ICommand ChangeHeaderFilterCommand
        {
            get
            {
                return new Command(async () => await OnChangeHeaderFilter());
            }
        }

        /// <summary>
        /// Header back button; follows the same save prompt as OnBackButtonPressed but awaits the
        /// dialog directly, since no system pop has to be blocked.
        /// </summary>
        private async void OnBack()
        {
            var basePageModel = this.BindingContext as BasePageModel;
            if (basePageModel != null)
            {
                if (basePageModel.IsSaveEnabled || basePageModel.IsSaveButtonEnabled)
                {
                    var confirmConfig = new ConfirmConfig()
                    {
                        CancelText = ResourceStrings.No,
                        OkText = ResourceStrings.Yes,
                        Message = ResourceStrings.WouldYouLikeToSaveChanges,
                        Title = ResourceStrings.UnsavedChanges
                    };

                    if (await UserDialogs.Instance.ConfirmAsync(confirmConfig))
                    {
                        basePageModel.SaveCommand.Execute(null);
                    }
                    else if (Application.Current.MainPage is NavigationPage)
                    {
                        await (Application.Current.MainPage as NavigationPage).PopAsync();
                    }
                    // After the dialog the method ends, so the unconditional pop below runs only
                    // when there were no unsaved changes.
                    return;
                }
            }

            // When MainPage is not a NavigationPage, the back button does nothing.
            if (Application.Current.MainPage is NavigationPage)
            {
                await (Application.Current.MainPage as NavigationPage).PopAsync();
            }
        }

        private async System.Threading.Tasks.Task OnChangeHeaderFilter()
        {
            // Runs the picker through the lock so overlapping taps do not open a second picker.
            await this._PreventMultipleOpenLock.Execute(async () =>
            {
                // A null FilterModel or one not yet initialized makes the tap do nothing.
                if (this.FilterModel?.IsInitiazlized ?? false)
                {
                    await this.FilterModel.ShowPicker();
                }
            });

        }

        private void BasePageGrid_SizeChanged(object sender, EventArgs e)
        {
            // Sends the current BaseContentHeight to any subscribers; with none, the
            // null-conditional call skips the invoke.
            this.BaseContentHeightChanged?.Invoke(BaseContentHeight);
        }
    }
}

/*
 * Builds the app's root tab bar from the signed-in user's AppModel and passes page lifecycle calls
 * to the tab contents. On the first OnAppearing, PrepareTabs turns each toolbar page into an
 * SfTabItem whose content comes from GetView. GetView finds the AppPage with the matching guid and
 * creates a view for its page type. On a selection change the old tab is recolored and gets
 * OnDisappearing, the new one is recolored and gets OnAppearing, and then any urgent school
 * message is shown in a popup. RefreshCurrentTab runs OnAppearing again on the selected tab.
 */
using SchoolApp.Shared.Models.App;
using SchoolApp.Synchronization;
using Syncfusion.Maui.TabView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;
using Application = Microsoft.Maui.Controls.Application;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Session;
using SchoolApp.Pages.AppCalendarWidget;
using SchoolApp.Pages.AppProfile;
using SchoolApp.Pages.AppTimetable;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Pages.PupilPayment;
using SchoolApp.Pages.Pupils;
using SchoolApp.Pages.Workshops;
using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Pages.AppMain
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Theme colors read from the application resources in PrepareTabs; selection changes swap
        /// icon and text colors between them.
        /// </summary>
        private Color _SelectedImageColor;
        private Color _UnselectedImageColor;

        private AppModel _AppModel;

        /// <summary>
        /// Limits PrepareTabs to one run, so tabs are not added twice and SelectionChanged is
        /// subscribed only once when the page reappears.
        /// </summary>
        private Boolean _isInitialized;

        public MainPage()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!_isInitialized)
            {
                PrepareTabs();
                _isInitialized = true;
            }
        }

        private void PrepareTabs()
        {
            // Stored locale, or the helper's default when none is stored; used only to translate
            // the tab headers.
            String iso = Preferences.Get(AccountManager.LOCALE_KEY, SchoolHelper.DefaultLocale);
            _SelectedImageColor = (Color)Application.Current.Resources["Primary400Color"];
            _UnselectedImageColor = (Color)Application.Current.Resources["Neutral400Color"];

            _AppModel = AccountManager.Instance.CurrentUser?.AppModel;
            // With no user, no app model or an empty toolbar list, no tabs are added, but the
            // selection handler below is still attached.
            if (_AppModel?.ToolbarPages?.Any() == true)
            {
                List<ToolbarPageModel> toolbarPageModels = _AppModel.ToolbarPages;

                for (int i = 0; i < toolbarPageModels.Count; i++)
                {
                    ToolbarPageModel toolbarPage = toolbarPageModels[i];
                    View test = GetView(_AppModel, toolbarPage);
                    // Only index 0 starts in the selected color; every other tab starts
                    // unselected.
                    Color imageColor = i == 0 ? _SelectedImageColor : _UnselectedImageColor;

                    // IconGlyph is read as a hexadecimal code point and turned into one icon-font
                    // character; for example "f015" parses to 61461, which becomes U+F015. A value
                    // that is not hexadecimal throws FormatException.
                    String glyph = $"{(Char)Convert.ToInt32(toolbarPage.IconGlyph, 16)}";

                    // GetView can return null, which leaves the tab with no content.
                    tabView.Items.Add(new SfTabItem
                    {
                        Header = toolbarPage.Name.GetTranslation(iso),
                        ImageSource = new FontImageSource
                        {
                            FontFamily = "FASolidFontFamily",
                            Glyph = glyph,
                            Color = imageColor
                        },
                        ImageTextSpacing = 2,
                        TextColor = imageColor,
                        FontSize = 10,
                        FontFamily = "RegularFontFamily",
                        HorizontalOptions = LayoutOptions.Center,
                        Content = test
                    });
                }
            }

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Only on iOS: small devices get a tab bar 56 high, all others 48.
                tabView.TabBarHeight = StyleHelper.IsSmallDevice() ? 56 : 48;
            }

            tabView.SelectionChanged += TabView_SelectionChanged;
        }

        private async void TabView_SelectionChanged(object sender, TabSelectionChangedEventArgs e)
        {
            // A negative OldIndex means no tab was selected before, so there is nothing to recolor
            // or notify. The FontImageSource cast holds because PrepareTabs created every tab icon
            // that way.
            if (e.OldIndex >= 0)
            {
                SfTabItem oldTabItem = tabView.Items[(Int32)e.OldIndex];
                ((FontImageSource)oldTabItem.ImageSource).Color = _UnselectedImageColor;
                oldTabItem.TextColor = _UnselectedImageColor;

                // Only BaseView contents get lifecycle calls, and the old tab's OnDisappearing is
                // awaited before the new tab's OnAppearing starts.
                if (oldTabItem.Content is BaseView oldView)
                {
                    await oldView.OnDisappearing();
                }
            }

            if (e.NewIndex >= 0)
            {
                SfTabItem tabItem = tabView.Items[(Int32)e.NewIndex];
                ((FontImageSource)tabItem.ImageSource).Color = _SelectedImageColor;
                tabItem.TextColor = _SelectedImageColor;

                if (tabItem.Content is BaseView newView)
                {
                    await newView.OnAppearing();
                }
            }

            // This runs after every selection change, so a non-empty urgent message pops up each
            // time the user switches tabs.
            ISession session = ServiceHelper.GetService<ISession>();
            if (!String.IsNullOrEmpty(session.School?.UrgentMessage))
            {
                await PopupPageNavigation.NavigateAsync<InformationPopupPage>(new InformationPopupPage(new InformationViewModel(string.Empty, session.School.UrgentMessage, false)));
            }
        }

        private View GetView(AppModel model, ToolbarPageModel toolbarPage)
        {
            // The toolbar entry is linked to its page by AppPageGuid; a null page list or no match
            // returns null.
            AppPageModel? extendedPage = model.AppPages?.FirstOrDefault(x => x.PageGuid == toolbarPage.AppPageGuid);
            if (extendedPage != null)
            {
                switch (extendedPage.PageConfiguration.PageType)
                {
                    case AppPageType.Widget:
                        {
                            WidgetView view = new WidgetView();
                            view.Initialize(extendedPage.PageConfiguration);
                            return view;
                        }

                    // All three calendar page types share CalendarWidgetView; its PreparePage
                    // chooses teacher fetching only for TeacherCalendarWidgetPage.
                    case AppPageType.Calendar:
                    case AppPageType.CalendarWidget:
                    case AppPageType.TeacherCalendarWidgetPage:
                        {
                            CalendarWidgetView view = new CalendarWidgetView();
                            view.Initialize(extendedPage.PageConfiguration);
                            return view;
                        }

                    case AppPageType.Profile:
                        {
                            ProfileView view = new ProfileView();
                            view.Initialize(extendedPage.PageConfiguration);
                            return view;
                        }

                    case AppPageType.Timetable:
                        {
                            TimetableView view = new TimetableView();
                            view.Initialize(extendedPage.PageConfiguration);
                            return view;
                        }

                    case AppPageType.Payment:
                        {
                            PupilPaymentView view = new PupilPaymentView();
                            view.Initialize(extendedPage.PageConfiguration);
                            return view;
                        }

                    case AppPageType.Workshops:
                        {
                            WorkshopSelectView view = new WorkshopSelectView();
                            view.Initialize(extendedPage.PageConfiguration);
                            return view;
                        }

                    case AppPageType.ClassWall:
                        {
                            ClassWallView view = new();
                            view.Initialize(extendedPage.PageConfiguration);
                            return view;
                        }

                    // Page types not listed here produce no view.
                    default:
                        {
                            return null;
                        }
                }
            }

            return null;
        }

        public View GetCurrentView()
        {
            // Any valid index, including the first tab, yields that tab's content view.
            if (tabView.SelectedIndex >= 0 && tabView.Items.Count > tabView.SelectedIndex)
            {
                return tabView.Items[(Int32)tabView.SelectedIndex].Content;
            }

            return null;
        }

        public async Task RefreshCurrentTab()
        {
            // Runs on the main thread because it touches the tab view. For a CalendarWidgetView,
            // OnAppearing refreshes its widgets through PageAppearing.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                SfTabItem? currentTab = tabView.Items[(Int32)tabView.SelectedIndex];
                if (currentTab != null)
                {
                    if (currentTab.Content is BaseView view)
                    {
                        await view.OnAppearing();
                    }
                }
            });
        }
    }
}

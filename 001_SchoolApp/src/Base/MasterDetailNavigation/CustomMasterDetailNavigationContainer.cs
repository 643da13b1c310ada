/*
 * A master-detail shell that also acts as the FreshMvvm navigation service. Its menu lists the
 * visible entries of Pages, and tapping one resolves that entry's page model into a NavigationPage
 * that becomes Detail. Init must run first: it builds the menu, then a placeholder Detail, then
 * registers the container in FreshIOC. AddCustomPage and every method that touches the menu need
 * the menu page that Init creates. ChangeUserState ties the filters together: FilterMenu sets
 * visibility and order, FilterLocations sets the location row, the list is rebound, and a main
 * page can be selected. Non-modal push and pop act on Detail's stack, and HasRequiredPolls makes
 * page selection raise a poll popup.
 */
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.MasterDetailNavigation;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Language.Resources;
using SchoolApp.Shared;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.Synchronization.Rest;
using SchoolApp.ViewModels;
using SchoolApp.ViewModels.Friends;
using SchoolApp.ViewModels.Account;
using SchoolApp.ViewModels.Calendar;
using SchoolApp.ViewModels.Content;
using SchoolApp.ViewModels.Groups;
using SchoolApp.ViewModels.Messages;
using SchoolApp.ViewModels.Notifications;
using SchoolApp.ViewModels.Polls;
using SchoolApp.ViewModels.Schedule;
using SchoolApp.ViewModels.Survey;
using SchoolApp.ViewModels.Miscellaneous;
using Rg.Plugins.Popup.Extensions;

namespace SchoolApp.Base.MasterDetailNavigation
{
    using Page = Xamarin.Forms.Page;

    public class CustomMasterDetailNavigationContainer : MasterDetailPage, IFreshNavigationService
    {
        /// <summary>
        /// Stays null until CreateMenuPage runs, so AddCustomPage, FilterLocations, ChangeUserState
        /// and SelectPage all need Init to have been called first.
        /// </summary>
        MenuPage _masterView;

        public bool IsInitialized { get; set; }
        /// <summary>
        /// While true, SelectPage pushes a RequiredPollPopupPage after every selection except the
        /// Notifications entry. ClearNotificationNumber resets it.
        /// </summary>
        public bool HasRequiredPolls { get; set; }

        /// <summary>
        /// Uses FreshMvvm's default navigation service name, so page models that use the default
        /// name navigate through this container.
        /// </summary>
        public CustomMasterDetailNavigationContainer() : this(FreshMvvm.Constants.DefaultNavigationServiceName)
        {
        }

        public ObservableCollection<MainPageMenuItem> Pages { get; } = new ObservableCollection<MainPageMenuItem>();

        public CustomMasterDetailNavigationContainer(string navigationServiceName)
        {
            NavigationServiceName = navigationServiceName;
        }

        /// <summary>
        /// The menu page must exist before the detail is created and before the container is
        /// registered, because registration makes the container reachable by page models.
        /// </summary>
        public void Init(string menuTitle, string menuIcon = null)
        {
            CreateMenuPage(menuTitle, menuIcon);
            CreateDetailPage();
            RegisterNavigation();
        }

        protected virtual void RegisterNavigation()
        {
            // Registering under NavigationServiceName lets page models whose
            // CurrentNavigationServiceName matches it resolve this container for their navigation.
            FreshIOC.Container.Register<IFreshNavigationService>(this, NavigationServiceName);
        }

        /// <summary>
        /// Items are kept in insertion order. Only the very first added item is resolved at once
        /// and shown as Detail; the others are resolved when they are selected.
        /// </summary>
        public void AddCustomPage<T>(MainPageMenuItem item)
            where T : FreshBasePageModel
        {            
            item.ViewModelType = typeof(T);

            Pages.Add(item);

            if (Pages.Count == 1)
            {
                Detail = ResolvePage(item);
            }

            // Rebinds the menu to a snapshot of the visible items in insertion order. IsVisible
            // defaults to false, so an item appears here only if the caller already set it.
            _masterView.ListView.ItemsSource = Pages.Where(x => x.IsVisible).ToList();
        }

        /// <summary>
        /// Pages that already manage their own navigation are returned unchanged, so they are not
        /// nested inside another NavigationPage.
        /// </summary>
        internal Page CreateContainerPageSafe(Page page)
        {
            if (page is NavigationPage || page is MasterDetailPage || page is TabbedPage)
            {
                return page;
            }

            return CreateContainerPage(page);
        }

        protected virtual Page CreateContainerPage(Page page)
        {
            return new NavigationPage(page) { BarTextColor = Color.White };
        }

        protected virtual void CreateMenuPage(string menuPageTitle, string menuIcon = null)
        {
            _masterView = new MenuPage();
            _masterView.ListView.ItemsSource = Pages.Where(x => x.IsVisible).ToList();
            // A tap passes the tapped MainPageMenuItem to SelectPage, which swaps the detail and
            // closes the menu.
            _masterView.ListView.ItemTapped += async (sender, args) =>
            {
                var item = (MainPageMenuItem)args.Item;
                await SelectPage(item);
            };

            // The menu is wrapped in a NavigationPage so its title shows in a bar. A non-empty
            // icon is set on both the wrapper and this page.
            var navigationPage = new NavigationPage(_masterView) { Title = menuPageTitle };
            if (!string.IsNullOrEmpty(menuIcon))
            {
                navigationPage.IconImageSource = menuIcon;
                IconImageSource = menuIcon;
            }
            Master = navigationPage;
        }

        protected virtual void CreateDetailPage()
        {
            // Starting with an empty page inside a NavigationPage means Detail is a NavigationPage
            // from the start, which PushPage, PopPage and PopToRoot rely on when they cast it.
            Detail = CreateContainerPage(new Page());
        }

        protected virtual Page ResolvePage(MainPageMenuItem lazyLoadedPage)
        {
            // Data is passed as the page model's init data. The model is tagged with this service
            // name so that its own navigation calls come back to this container.
            var page = FreshPageModelResolver.ResolvePageModel(lazyLoadedPage.ViewModelType, lazyLoadedPage.Data);
            page.GetModel().CurrentNavigationServiceName = NavigationServiceName;
            return CreateContainerPage(page);
        }

        /// <summary>
        /// A modal push is wrapped through CreateContainerPageSafe and goes onto this page's modal
        /// stack. A non-modal push goes onto Detail's NavigationPage stack.
        /// </summary>
        public Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
        {
            if (modal)
            {
                return Navigation.PushModalAsync(CreateContainerPageSafe(page));
            }

            return (Detail as NavigationPage).PushAsync(page, animate);
        }

        public Task PopPage(bool modal = false, bool animate = true)
        {
            if (modal)
            {
                return Navigation.PopModalAsync(animate);
            }

            return (Detail as NavigationPage).PopAsync(animate);
        }

        public Task PopToRoot(bool animate = true)
        {
            return (Detail as NavigationPage).PopToRootAsync(animate);
        }

        public string NavigationServiceName { get; private set; }

        /// <summary>
        /// Sends the popped notification to the menu, to each cached item page and finally to
        /// Detail. Detail is included only when it is not one of the item pages, so that no page is
        /// notified twice.
        /// </summary>
        public void NotifyChildrenPageWasPopped()
        {
            if (Master is NavigationPage)
            {
                (Master as NavigationPage).NotifyAllChildrenPopped();
            }
            if (Master is IFreshNavigationService)
            {
                (Master as IFreshNavigationService).NotifyChildrenPageWasPopped();
            }

            foreach (var pages in Pages)
            {
                if (pages.Page is NavigationPage)
                {
                    (pages.Page as NavigationPage).NotifyAllChildrenPopped();
                }

                if (pages.Page is IFreshNavigationService freshNavigationService)
                {
                    freshNavigationService.NotifyChildrenPageWasPopped();
                }
            }

            if (Pages != null && !Pages.Any(item => item.Page == Detail) && Detail is NavigationPage)
            {
                (Detail as NavigationPage).NotifyAllChildrenPopped();
            }

            if (Pages != null && !Pages.Any(item => item.Page == Detail) && Detail is IFreshNavigationService)
            {
                (Detail as IFreshNavigationService).NotifyChildrenPageWasPopped();
            }
        }

        /// <summary>
        /// Matches an item by the full type name of its page's model, not by ViewModelType. A page
        /// that was never cached is resolved and shown. The result is the model of the page on top
        /// of Detail's stack.
        /// </summary>
        public Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>()
            where T : FreshBasePageModel
        {
            var page = Pages.FirstOrDefault(o => o.Page.GetModel().GetType().FullName == typeof(T).FullName);
            var detail = page.Page;
            if (detail == null)
            {
                detail = ResolvePage(page);
            }
            Detail = detail;
            _masterView.ListView.SelectedItem = page;

            return Task.FromResult(((Detail as NavigationPage).GetCurrentPage()).GetModel());
        }

        /// <summary>
        /// Recomputes IsVisible and Order for every item, using the current user, the session
        /// school's menu settings and the branding flags. Page types without a case, such as Logout
        /// and Link, keep their current visibility.
        /// </summary>
        public void FilterMenu()
        {
            var user = AccountManager.Instance.CurrentUser;
            var menuItems = FreshIOC.Container.Resolve<ISession>()?.School?.SchoolSettings?.AppMenuItems;
            int order = 1;
            // With no user, rights are empty, so any Regular item that has a ViewRight is hidden.
            var rights = user?.UserRights ?? new List<Right>();
            foreach (var menuItem in Pages)
            {
                switch (menuItem.PageType)
                {
                    case PageType.Regular:
                        // A Regular item needs a selected school. It also needs either no
                        // ViewRight or that right among the user's rights. For example, an item
                        // requiring a right the user lacks is hidden.
                        menuItem.IsVisible = SchoolHelper.SchoolId.HasValue && (!menuItem.ViewRight.HasValue || rights.Contains(menuItem.ViewRight.Value));
                        break;
                    case PageType.Login:
                        menuItem.IsVisible = SchoolHelper.SchoolId.HasValue && user == null;
                        break;
                    case PageType.Profile:
                        menuItem.IsVisible = user != null;
                        break;
                    case PageType.MainGeneral:
                        menuItem.IsVisible = SchoolHelper.IsBranded || user != null;
                        break;
                    case PageType.MainSchool:
                        menuItem.IsVisible = !SchoolHelper.IsBranded && user == null;
                        break;
                }

                // Items without an AppMenuItemType keep the Order they were given.
                if (menuItem.AppMenuItemType.HasValue)
                {
                    if (menuItems == null)
                    {
                        // Without school menu settings, typed items are numbered in Pages order:
                        // three typed items get 1, 2 and 3.
                        menuItem.Order = order++;
                    }
                    else
                    {
                        AppMenuItem menuData = null;
                        menuData = menuItems.FirstOrDefault(x => x.Page == menuItem.AppMenuItemType);

                        if (menuData != null)
                        {
                            menuItem.Order = menuData.Order;
                        }
                        else
                        {
                            // When school settings exist, a typed item that is missing from them
                            // is hidden even if the switch above made it visible.
                            menuItem.IsVisible = false;
                        }
                    }
                }
            }
        }

        public void FilterLocations()
        {
            var user = AccountManager.Instance.CurrentUser;
            // A null user or location list makes the lifted comparison false, so the row is
            // hidden. The location row is shown only for more than one location when LocationID
            // matches one of them.
            if (user?.Locations?.Count > 1)
            {
                var currentLocation = user.Locations.FirstOrDefault(x => x.ID == user.LocationID);
                if (currentLocation != null)
                {
                    _masterView.Location.IsVisible = true;
                    _masterView.LocationName.Text = currentLocation.Name;
                }
                else
                {
                    _masterView.Location.IsVisible = false;
                    _masterView.LocationName.Text = "";
                }
            }
            else
            {
                _masterView.Location.IsVisible = false;
                _masterView.LocationName.Text = "";
            }
        }

        /// <summary>
        /// Only the first item whose ViewModelType is exactly the given type is updated. A count of
        /// 0 or less becomes null, so 3 shows 3 and 0 clears the badge.
        /// </summary>
        public void UpdateNotificationNumber(Type type, int number)
        {
            var item = Pages.FirstOrDefault(x => x.ViewModelType == type);
            if (item != null)
            {
                item.NotificationNumber = number > 0 ? number : default(int?);
            }
        }

        public void ClearNotificationNumber()
        {
            foreach (var item in Pages)
            {
                item.NotificationNumber = default(int?);
            }

            HasRequiredPolls = false;
        }

        /// <summary>
        /// Filtering must run before rebinding, because the list is built from the freshly computed
        /// IsVisible and Order values.
        /// </summary>
        public async Task ChangeUserState(bool setMain = true)
        {
            FilterMenu();
            FilterLocations();

            var newList = Pages.Where(x => x.IsVisible).OrderBy(x => x.Order);
            _masterView.ListView.ItemsSource = newList;

            if (setMain)
            {
                // Picks the first visible main entry in insertion order, not by Order.
                var firstItem = Pages.FirstOrDefault(x => x.IsVisible && (x.PageType == PageType.MainGeneral || x.PageType == PageType.MainSchool));
                await SelectPage(firstItem);
            }
            else if (!Pages.Any(x => x.IsVisible && x.IsSelected))
            {
                // When no page is requested and nothing visible is selected, the lowest-Order
                // visible item is only marked as selected; Detail is not changed.
                var items = Pages.Where(x => x.IsVisible).OrderBy(x => x.Order).ToList();
                var item = items.FirstOrDefault();
                if (item != null)
                {
                    item.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// A request for PollListViewModel also matches the pupil and teacher poll list entries.
        /// The first visible match is selected. Hidden matches are skipped, and no match does
        /// nothing.
        /// </summary>
        public async Task OpenPageModel(Type t, bool fromPush = false)
        {
            for (int i = 0; i < Pages.Count; i++)
            {
                if (Pages[i].ViewModelType == t || (t == typeof(PollListViewModel) && (Pages[i].ViewModelType == typeof(PollPupilListViewModel) || Pages[i].ViewModelType == typeof(PollTeacherListViewModel))))
                {
                    if (Pages[i].IsVisible)
                    {
                        await SelectPage(Pages[i], fromPush);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears every selection mark and closes the menu. It then shows the item's cached page,
        /// or a newly resolved one, and marks the item selected only at the end.
        /// </summary>
        private async Task SelectPage(MainPageMenuItem lazyLoadedPage, bool fromPush = false)
        {
            _masterView.ListView.SelectedItem = null;
            foreach (var page in Pages)
            {
                page.IsSelected = false;
            }

            IsPresented = false;

            // An item that is not in Pages changes nothing in Detail, though the poll popup and
            // selection mark still apply.
            if (Pages.Contains(lazyLoadedPage))
            {
                var detail = lazyLoadedPage.Page;
                if (detail == null)
                {
                    detail = ResolvePage(lazyLoadedPage);
                }

                // On iOS, Detail is replaced. On Android, the page is swapped inside the existing
                // Detail navigation stack. On any other platform, Detail stays unchanged.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        Detail = detail;
                        break;

                    case Device.Android:
                        if (!fromPush)
                        {
                            // Waits 250 ms before the stack is changed, except when fromPush is
                            // set.
                            await Task.Delay(250);
                        }

                        // Index 0 is the current root. After the insert, the new page sits beneath
                        // it, and PopToRootAsync removes everything above the new page, including
                        // the old root.
                        var existingPage = Detail.Navigation.NavigationStack[0];

                        Detail.Navigation.InsertPageBefore(detail, existingPage);
                        NavigationPage.SetHasNavigationBar(detail, false);

                        await Detail.Navigation.PopToRootAsync();

                        break;
                }

            }

            // The popup is pushed onto the application's main page, so it appears over the whole
            // shell.
            if (HasRequiredPolls && lazyLoadedPage.AppMenuItemType != AppMenuType.Notifications)
            {
                var page = new RequiredPollPopupPage();

                await Application.Current.MainPage.Navigation.PushPopupAsync(page);
            }

            lazyLoadedPage.IsSelected = true;
        }
    }
}

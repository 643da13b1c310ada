/*
 * Builds a master-detail navigation shell whose menu lists registered pages and swaps the detail
 * page when an entry is picked. Each entry gets a running number that also serves as the key of
 * its page in Pages, which the select handler and OpenPage look up again. FilterMenu sets
 * visibility from the session's current user and rights, and ChangeUserState reruns it and rebinds
 * the menu, so call it after the user changes.
 */
using FreshMvvm;
using SchoolApp.Base.Session;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SchoolApp.Base.MasterDetailNavigation
{
    public class CustomMasterDetailNavigationContainer : FreshMasterDetailNavigationContainer
    {
        /// <summary>
        /// Starts at 1, so the first added entry gets key "1", the second "2", and so on.
        /// </summary>
        int index = 1;

        List<MainPageMenuItem> MenuItems = new List<MainPageMenuItem>();

        public void AddCustomPage<T>(MainPageMenuItem item, object data = null) where T : FreshBasePageModel
        {
            // Post-increment hands the item the current value and then advances the counter, so
            // keys never repeat.
            item.Index = index++;
            AddPage<T>(item.Index.ToString(), data);
            MenuItems.Add(item);
        }

        public void FilterMenu()
        {
            var currentUser = FreshIOC.Container.Resolve<ISession>()?.Account?.CurrentUser;
            // With no session or no user this is an empty list, so only regular entries without a
            // ViewRight stay visible.
            var currentUserRights = currentUser?.UserRights ?? new List<Right>();

            foreach (var menuItem in MenuItems)
            {
                switch (menuItem.PageType)
                {
                    case PageType.Regular:
                        // An entry with no ViewRight always shows; one with a ViewRight shows only
                        // if the user holds that right.
                        menuItem.IsVisible = !menuItem.ViewRight.HasValue || currentUserRights.Contains(menuItem.ViewRight.Value);
                        break;

                    case PageType.Login:
                        menuItem.IsVisible = currentUser == null;
                        break;

                    case PageType.Profile:
                        menuItem.IsVisible = currentUser != null;
                        break;
                    case PageType.Main:
                        menuItem.IsVisible = true;
                        break;
                }
            }
        }

        public void ChangeUserState(bool setMain = true)
        {
            // Visibility has to be recomputed before rebinding, because the new source filters on
            // IsVisible.
            FilterMenu();
            ((MenuPage)Master).ListView.ItemsSource = MenuItems.Where(x => x.IsVisible);
            // Setting SelectedItem raises ItemSelected, which moves Detail to the Main entry's
            // page.
            if (setMain)
                ((MenuPage)Master).ListView.SelectedItem = MenuItems.FirstOrDefault(x => x.PageType == PageType.Main);
        }

        protected override void CreateMenuPage(string menuPageTitle, string menuIcon = null)
        {
            var menuPage = new MenuPage();
            menuPage.ListView.ItemsSource = MenuItems.Where(x => x.IsVisible);
            menuPage.ListView.ItemSelected += ListView_ItemSelected;
            Master = menuPage;
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is MainPageMenuItem item)
            {
                // With no page under this key, Detail stays as it was, but the menu still closes
                // and marks the entry.
                if (Pages.ContainsKey(item.Index.ToString()))
                {
                    Detail = Pages[item.Index.ToString()];
                }
                IsPresented = false;

                foreach (var menu in MenuItems)
                    menu.IsSelected = false;

                // SelectedItem is then cleared so the same entry can be picked again; the
                // resulting event carries null and fails the type check above.
                item.IsSelected = true;
                (Master as MenuPage).ListView.SelectedItem = null;
            }
        }

        protected override Xamarin.Forms.Page CreateContainerPage(Xamarin.Forms.Page page)
        {
            // Every registered page is wrapped in a NavigationPage, which OpenPage relies on when
            // it reads CurrentPage.
            return new NavigationPage(page)
            {
                BarTextColor = Color.White
            };
        }

        public void OpenPage(System.Type t)
        {
            for (int i = 0; i < MenuItems.Count; i++)
            {
                // Compares the page on top of each entry's navigation stack with the requested
                // type; selecting the match goes through ItemSelected.
                if ((Pages[MenuItems[i].Index.ToString()] as NavigationPage)?.CurrentPage.GetType() == t)
                {
                    ((MenuPage)Master).ListView.SelectedItem = MenuItems[i];
                    break;
                }
            }
        }
    }
}


/*
 * Navigation pages with a black bar and white bar text. The second variant hides the app's tab bar
 * whenever a page is pushed and shows it again once the stack is back at its root.
 */
namespace SchoolApp.controls
{
    public class AsNavigationPage : NavigationPage
    {
        public AsNavigationPage()
        {
            this.BarBackgroundColor = Colors.Black;
            this.BarTextColor = Colors.White;
        }

        public AsNavigationPage(Page root) : base(root)
        {
            this.BarBackgroundColor = Colors.Black;
            this.BarTextColor = Colors.White;
        }
        
    }

    /// <summary>
    /// Requires Application.Current.MainPage to be an AsTabbedPage, or the cast yields null and
    /// both handlers throw.
    /// </summary>
    public class AsNavigationPage2 : AsNavigationPage
    {
        public AsNavigationPage2(Page root) : base(root)
        {
            Pushed += AsNavigationPage_Pushed;
            Popped += AsNavigationPage_Popped;
        }

        private void AsNavigationPage_Popped(object sender, NavigationEventArgs e)
        {
            // Popping to an intermediate page keeps the tabs hidden; only reaching the root
            // restores them.
            if (this.CurrentPage == this.RootPage)
            {
                (Application.Current.MainPage as AsTabbedPage).IsHidden = false;
            }
        }

        private void AsNavigationPage_Pushed(object sender, NavigationEventArgs e)
        {
            (Application.Current.MainPage as AsTabbedPage).IsHidden = true;
        }
    }

}

/*
 * Builds a menu page that exposes its XAML list view through a public field and sizes the logo and
 * divider margins from the screen width. The margins are fixed when the page is created and
 * reapplied whenever the image or box view changes size.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SchoolApp.Base.Controls;

namespace SchoolApp.Base.MasterDetailNavigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        public ListView ListView;
        /// <summary>
        /// Computed before the constructor runs, so App.ScreenWidth must already be set. A width of
        /// 360 gives margins of 22.5 and 15.
        /// </summary>
        private double widthMargin = App.ScreenWidth / 16;
        private double heightMargin = App.ScreenWidth / 24;
        public MenuPage()
        {
            InitializeComponent();

            ListView = MenuItemsListView;
            LogoImage.Margin = new Thickness(widthMargin, heightMargin, widthMargin, heightMargin);
            LogoImage.HeightRequest = App.ScreenHeight / 9;
        }
        private void CustomImage_SizeChanged(object sender, EventArgs e)
        {
            if (sender is CustomImage image)
                image.Margin = new Thickness(widthMargin, heightMargin, widthMargin, heightMargin);
        }
        private void BoxView_SizeChanged(object sender, EventArgs e)
        {
            if (sender is BoxView boxView)
            {
                // Dividers get only side margins, so no vertical gap is added.
                boxView.Margin = new Thickness(widthMargin, 0, widthMargin, 0);
            }
        }
    }
}

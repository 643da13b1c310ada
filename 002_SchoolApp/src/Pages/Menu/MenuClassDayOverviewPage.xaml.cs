/*
 * Code-behind for a page that sets the margins of its frames and labels in proportion to the
 * screen width each time their measure is invalidated.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using System;

namespace SchoolApp.Pages.Menu
{
    public partial class MenuClassDayOverviewPage : BasePage
    {
        public MenuClassDayOverviewPage()
        {
            InitializeComponent();
        }

        private void Frame_MeasureInvalidated(object sender, EventArgs e)
        {
            // Integer division, so a 1080-wide screen gives padding 72 and each frame side gets a
            // margin of 36.
            int padding = App.ScreenWidth / 15;
            (sender as Frame).Margin = new Thickness(padding / 2, padding / 2, padding / 2, padding / 2);
        }

        private void Label_MeasureInvalidated(object sender, EventArgs e)
        {
            // Same padding as frames but quartered, so a 1080-wide screen gives label margins of
            // 18.
            int padding = App.ScreenWidth / 15;
            (sender as Label).Margin = new Thickness(padding / 4, padding / 4, padding / 4, padding / 4);
        }
    }
}

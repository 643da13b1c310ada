/*
 * Sizes a workshop timetable page's header and list rows in proportion to screen width. The
 * constructor fixes a unit, one fortieth of the width, and each SizeChanged handler applies widths
 * and margins in that unit to the row element raising it. The list's height tracks the base
 * content height through a callback.
 */
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Workshops
{
    public partial class WorkshopTimeTablePage : BasePage
    {
        double size;

        public WorkshopTimeTablePage()
        {
            InitializeComponent();

            // At a width of 400, size is 10: time column 100, detail 248, icons and separator 12.
            size = App.ScreenWidth / 40;
            // At width 400: header height 60, left padding 20, right padding 120.
            GridHeader.HeightRequest = App.ScreenWidth * 3 / 20;
            GridHeader.Padding = new Thickness(App.ScreenWidth / 20, 0, App.ScreenWidth * 6 / 20, 0);

			BaseContentHeightChanged = height =>
            {
                listView.HeightRequest = height;
            };
        }


        #region Методы
        /// <summary>
        /// Each handler casts sender directly, so it must be attached only to its matching control
        /// type.
        /// </summary>
        private void GridSeparator_SizeChanged(object sender, EventArgs e)
        {
            (sender as Grid).Margin = new Thickness(size * 10, 0, 0, 0);
            (sender as Grid).WidthRequest = size * 1.2;
        }

        private void StackTime_SizeChanged(object sender, EventArgs e)
        {
            (sender as StackLayout).WidthRequest = size * 10;
        }

        private void StackDetail_SizeChanged(object sender, EventArgs e)
        {
            (sender as StackLayout).Margin = new Thickness(size * 3, size / 2, size, size / 2);
            (sender as StackLayout).WidthRequest = size * 24.8;
        }

        private void CustomImage_SizeChanged(object sender, EventArgs e)
        {
            (sender as SchoolApp.Base.Controls.CustomImage).WidthRequest = size * 1.2;
            (sender as SchoolApp.Base.Controls.CustomImage).HeightRequest = size * 1.2;
        }
        #endregion
    }
}

/*
 * Sizes the timetable page's header and list cells in proportion to screen width. The constructor
 * derives one unit from App.ScreenWidth, and each SizeChanged handler sets margins and sizes on
 * its sender in multiples of that unit.
 */
using SchoolApp.Resx;
using FreshMvvm;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Lessons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeTablePage
    {
        double size;
        public TimeTablePage()
        {
            InitializeComponent();
            // One fortieth of screen width: on a 400-wide screen the unit is 10, so the time
            // column gets 100 and the detail column 248.
            size = App.ScreenWidth / 40;
            // At width 400 the header is 60 high, with 20 left and 120 right padding.
            GridHeader.HeightRequest = App.ScreenWidth * 3 / 20;
            GridHeader.Padding = new Thickness(App.ScreenWidth / 20, 0, App.ScreenWidth * 6 / 20, 0);
            // The list's height tracks whatever height the base content reports through this
            // callback.
            BaseContentHeightChanged = (height) =>
            {
                listView.HeightRequest = height;
            };
        }

        void GridSeparator_SizeChanged(object sender, System.EventArgs e)
        {
            (sender as Grid).Margin = new Thickness(size * 10, 0, 0, 0);
            (sender as Grid).WidthRequest = size * 1.2;
        }

        void StackTime_SizeChanged(object sender, System.EventArgs e)
        {
            (sender as StackLayout).WidthRequest = size * 10;
        }

        void StackDetail_SizeChanged(object sender, System.EventArgs e)
        {
            (sender as StackLayout).Margin = new Thickness(size * 3, size / 2, size, size / 2);
            (sender as StackLayout).WidthRequest = size * 24.8;
        }

        void CustomImage_SizeChanged(object sender, System.EventArgs e)
        {
            (sender as Base.Controls.CustomImage).WidthRequest = size * 1.2;
            (sender as Base.Controls.CustomImage).HeightRequest = size * 1.2;
        }

        /// <summary>
        /// The icon grid stays square at 1.5 units per side, with half a unit of space on its
        /// right.
        /// </summary>
        void GridIcon_SizeChanged(object sender, System.EventArgs e)
        {
            (sender as Grid).Margin = new Thickness(0, 0, size / 2, 0);
            (sender as Grid).WidthRequest = size * 1.5;
            (sender as Grid).HeightRequest = size * 1.5;
        }
    }
}

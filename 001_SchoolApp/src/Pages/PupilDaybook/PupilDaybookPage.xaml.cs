/*
 * Sizes the pupil daybook page from the screen width and keeps at most one list row's detail open.
 * The constructor sets the shared size and margin lengths that the later size and measure handlers
 * apply to images, grids and borders. Tapping a row hides the open row's detail, shows the tapped
 * one, and posts a refresh of each changed row to the main thread.
 */
using SchoolApp.Base.Controls;
using SchoolApp.Base.Page;
using SchoolApp.Models;

namespace SchoolApp.Pages.PupilDaybook
{
    public partial class PupilDaybookPage : BasePage
    {
        /// <summary>
        /// Both are fractions of the screen width; with a width of 400, size is 10 and margin is
        /// about 26.7.
        /// </summary>
        double size, margin;
        private PupilDayView tappedItem;

        public PupilDaybookPage()
        {
            InitializeComponent();

            size = App.ScreenWidth / 40;
            margin = App.ScreenWidth / 15;
            GridHeader.HeightRequest = App.ScreenWidth * 3 / 20;
            GridHeader.Padding = new Thickness(App.ScreenWidth / 20, 0, App.ScreenWidth * 6 / 20, 0);
            // Keeps the list as tall as the base content area whenever that height changes.
            BaseContentHeightChanged = (height) =>
            {
                listView.HeightRequest = height;
            };
        }

        private void ListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
        {
            // Closes the open row first so only one detail stays visible; its index is read before
            // the refresh is posted.
            if (tappedItem != null && tappedItem.IsDetailVisible)
            {
                int previousIndex = listView.DataSource.DisplayItems.IndexOf(tappedItem);
                tappedItem.IsDetailVisible = false;
                MainThread.BeginInvokeOnMainThread(() =>
                    listView.RefreshItem(previousIndex, previousIndex, false));
            }

            // Tapping the open row again only closes it, and clearing the field lets the next tap
            // open it anew.
            if (ReferenceEquals(e.DataItem as PupilDayView, tappedItem))
            {
                tappedItem = null;
                return;
            }
            tappedItem = e.DataItem as PupilDayView;
            tappedItem.IsDetailVisible = true;
            int currentIndex = listView.DataSource.DisplayItems.IndexOf(e.DataItem);
            MainThread.BeginInvokeOnMainThread(() => listView.RefreshItem(currentIndex, currentIndex, false));
        }

        void ImageComment_SizeChanged(System.Object sender, System.EventArgs e)
        {
            (sender as CustomImage).WidthRequest = margin / 2;
            (sender as CustomImage).HeightRequest = margin / 2;
        }

        void CustomImageTest_SizeChanged(System.Object sender, System.EventArgs e)
        {
            (sender as CustomImage).WidthRequest = margin;
            (sender as CustomImage).HeightRequest = margin;
        }

        /// <summary>
        /// With size 10 the mark image is 25 square, inside a 33 by 25 border in a grid 27 high.
        /// </summary>
        void CustomImageMark_MeasureInvalidated(System.Object sender, System.EventArgs e)
        {
            (sender as CustomImage).WidthRequest = size * 2.5;
            (sender as CustomImage).HeightRequest = size * 2.5;
        }

        void MarksDiv_MeasureInvalidated(System.Object sender, System.EventArgs e)
        {
            (sender as Grid).HeightRequest = size * 2.7;
        }

        void SfBorderMark_MeasureInvalidated(System.Object sender, System.EventArgs e)
        {
            (sender as Border).HeightRequest = size * 2.5;
            (sender as Border).WidthRequest = size * 3.3;

        }
    }
}

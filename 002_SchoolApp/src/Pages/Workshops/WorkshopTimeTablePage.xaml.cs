/*
 * Sizes the workshop timetable's parts in proportion to the screen width and turns list swipes
 * into day changes. The constructor sets one unit equal to a fortieth of the screen width, and
 * each SizeChanged handler applies a fixed multiple of that unit to the element that raised it.
 * Swipes run the view model's next-day and previous-day commands.
 */
using Android.Widget;
using SchoolApp.Base.Page;
using SchoolApp.ViewModels.Workshops;
using System;

namespace SchoolApp.Pages.Workshops
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class WorkshopTimeTablePage : BaseListPage
	{
		double size;
        public WorkshopTimeTablePage()
		{
			InitializeComponent();

            // With a screen width of 400 the unit is 10, giving a header 60 high and day margins
            // of 20 left and 120 right.
            size = App.ScreenWidth / 40;
            GridHeader.HeightRequest = size * 6;
            GridDay.Margin = new Xamarin.Forms.Thickness(size * 2, 0, size * 12, 0);
        }

        private void GridSeparator_SizeChanged(object sender, EventArgs e)
        {
            var myGrid = (sender as Xamarin.Forms.Grid);
            // The 10-unit left margin equals the width given to the time stack.
            myGrid.Margin = new Xamarin.Forms.Thickness(size * 10, 0,0, 0);
            myGrid.WidthRequest = size * 1.2;
        }
        private void StackTime_SizeChanged(object sender, EventArgs e)
        {
            var myStackTime = (sender as Xamarin.Forms.StackLayout);
            myStackTime.WidthRequest = size * 10;
        }

        private void StackDetail_SizeChanged(object sender, EventArgs e)
        {
            var myStackDetails = (sender as Xamarin.Forms.StackLayout);
            // Side margins are 3 units left and 1 right, with half a unit above and below.
            myStackDetails.Margin = new Xamarin.Forms.Thickness(size * 3, size / 2, size, size / 2);
            myStackDetails.WidthRequest = size * 24.8;
        }

        private void CustomImage_SizeChanged(object sender, EventArgs e)
        {
            var myImage = (sender as SchoolApp.Base.Controls.CustomImage);
            myImage.WidthRequest = size * 1.2;
            myImage.HeightRequest = size * 1.2;
        }

        private void CustomLabelEndTime_SizeChanged(object sender, EventArgs e)
        {
            var myLabelEndTime = (sender as SchoolApp.Base.Controls.CustomLabel);
            myLabelEndTime.Margin = new Xamarin.Forms.Thickness( size, 0, 0, 0);
        }

        /// <summary>
        /// Swiping left moves to the next day. This needs the BindingContext to be a
        /// WorkshopTimeTableViewModel, or the call throws.
        /// </summary>
        protected override void ListSwipeLeft()
        {
            (BindingContext as WorkshopTimeTableViewModel).NextDayCommand.Execute(null);
        }

        protected override void ListSwipeRight()
        {
            (BindingContext as WorkshopTimeTableViewModel).PreviousDayCommand.Execute(null);
        }
    }
}

/*
 * Sizes the timetable page's header, day grid and row elements in proportion to the screen width,
 * and passes filter changes and swipes on to the bound timetable view model. The constructor
 * computes one layout unit, the header height and the day grid margin. Each SizeChanged handler
 * then re-applies fixed multiples of that unit to the element that raised it.
 */
using SchoolApp.ViewModels.Lessons;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Lessons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeTablePage
    {
        /// <summary>
        /// Layout unit equal to one fortieth of the screen width, set once in the constructor and
        /// read by every handler.
        /// </summary>
        double size;

        public TimeTablePage()
        {
            InitializeComponent();

            // For example, a screen width of 400 gives size 10, a header 60 high, and a day grid
            // inset 20 on the left and 120 on the right.
            size = App.ScreenWidth / 40;
            GridHeader.HeightRequest = size * 6;
            GridDay.Margin = new Thickness(size * 2, 0, size * 12, 0);
        }

        /// <summary>
        /// The sender is cast with as, so this handler expects to be attached only to a Grid; the
        /// separator sits 10 units in and is 1.2 units wide.
        /// </summary>
        void GridSeparator_SizeChanged(object sender, EventArgs e)
        {
            (sender as Grid).Margin = new Thickness(size * 10, 0, 0, 0);
            (sender as Grid).WidthRequest = size * 1.2;
        }

        void StackTime_SizeChanged(object sender, EventArgs e)
        {
            (sender as StackLayout).WidthRequest = size * 10;
        }

        void StackDetail_SizeChanged(object sender, EventArgs e)
        {
            (sender as StackLayout).Margin = new Thickness(size * 3, size / 2, size, size / 2);
            (sender as StackLayout).WidthRequest = size * 24.8;
        }

        void CustomImage_SizeChanged(object sender, EventArgs e)
        {
            (sender as SchoolApp.Base.Controls.CustomImage).WidthRequest = size * 1.2;
            (sender as SchoolApp.Base.Controls.CustomImage).HeightRequest = size * 1.2;
        }

        void CustomLabelEndTime_SizeChanged(object sender, EventArgs e)
        {
            (sender as SchoolApp.Base.Controls.CustomLabel).Margin = new Thickness(size, 0, 0, 0);
        }

        void GridIcon_SizeChanged(object sender, EventArgs e)
        {
            (sender as Grid).Margin = new Thickness(0, size * 1.5, size / 2, 0);
            (sender as Grid).WidthRequest = size * 1.5;
            (sender as Grid).HeightRequest = size * 1.5;
        }

        /// <summary>
        /// Reloads the lessons when the pupil filter changes; the type check skips the call while
        /// no view model is bound.
        /// </summary>
        protected override async void OnChangeFilter()
        {
            if (BindingContext is TimeTableViewModel viewModel)
                await viewModel.SelectPupils();
        }

        /// <summary>
        /// Swiping left moves to the next day; unlike OnChangeFilter, this cast expects a
        /// TimeTableViewModel to be bound.
        /// </summary>
        protected override void ListSwipeLeft()
        {
            ((TimeTableViewModel)BindingContext).NextDayCommand.Execute(null);
        }

        /// <summary>
        /// Swiping right moves to the previous day through the same bound view model.
        /// </summary>
        protected override void ListSwipeRight()
        {
            ((TimeTableViewModel)BindingContext).PreviousDayCommand.Execute(null);
        }
    }
}

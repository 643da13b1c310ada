/*
 * Sizes a meal menu overview page in proportion to screen width. The constructor derives one unit,
 * a fortieth of App.ScreenWidth, and uses it for the week header margins. Each size or measure
 * event handler then applies multiples of that unit to whichever control raised it. Changing the
 * filter has the bound view model select pupils again. The frame and label handlers use a
 * separate, larger unit of a fifteenth of the width.
 */
using SchoolApp.Base.Page;
using SchoolApp.ViewModels.Meals;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Meals
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuPupilOverviewPage : BaseListPage
    {
        /// <summary>
        /// Layout unit shared by the handlers and set once in the constructor; a 400-wide screen
        /// gives 10.
        /// </summary>
        double size;
		public MenuPupilOverviewPage()
		{
			InitializeComponent();

            // Runs after InitializeComponent so that WeekStart and WeekEnd already exist when
            // their margins are set.
            size = App.ScreenWidth / 40;

            WeekStart.Margin = new Thickness(0, 0, size * 2, 0);
            WeekEnd.Margin = new Thickness(size * 2, 0, size * 2, 0);
        }

        /// <summary>
        /// The header is six units tall, which is 60 on a 400-wide screen.
        /// </summary>
        void GridHeader_SizeChanged(System.Object sender, System.EventArgs e)
        {
            (sender as Grid).HeightRequest = size * 6;
        }

        void GridDay_SizeChanged(System.Object sender, System.EventArgs e)
        {
            (sender as Grid).Margin = new Thickness(size * 2, 0, size * 12, 0);
        }

        void GridSeparator_SizeChanged(System.Object sender, System.EventArgs e)
        {
            (sender as Grid).Margin = new Thickness(size * 10, 0, 0, 0);
            (sender as Grid).WidthRequest = size * 1.2;
        }

        void StackTime_SizeChanged(System.Object sender, System.EventArgs e)
        {
            (sender as StackLayout).WidthRequest = size * 10;
        }

        void StackDetail_SizeChanged(System.Object sender, System.EventArgs e)
        {
            (sender as StackLayout).Margin = new Thickness(size * 2, 0, size, 0);
        }

        void StackDetailItems_SizeChanged(System.Object sender, System.EventArgs e)
        {
            (sender as StackLayout).Margin = new Thickness(size * 2, 0, size, 0);
        }

        void CustomImage_SizeChanged(System.Object sender, System.EventArgs e)
        {
            (sender as Base.Controls.CustomImage).WidthRequest = size * 1.2;
            (sender as Base.Controls.CustomImage).HeightRequest = size * 1.2;
            (sender as Base.Controls.CustomImage).Margin = new Thickness(0, size, 0, 0);
        }

        void MenuItem_SizeChanged(System.Object sender, System.EventArgs e)
        {
            (sender as Base.Controls.CustomLabel).Margin = new Thickness(size, 0, 0, 0);
        }

        protected override async void OnChangeFilter()
        {
            // Asks the view model to select pupils again for the new filter.
            await (BindingContext as MenuPupilOverviewViewModel)?.SelectPupils();
        }

        void Frame_MeasureInvalidated(System.Object sender, System.EventArgs e)
        {
            // This local hides the field; a 450-wide screen gives 30, so the margin is 15 on each
            // side.
            var size = App.ScreenWidth / 15;
            (sender as Frame).Margin = new Thickness(size / 2, size / 2, size / 2, size / 2);
        }

        void Label_MeasureInvalidated(System.Object sender, System.EventArgs e)
        {
            // Uses a quarter of the larger unit, which is 7.5 per side on a 450-wide screen.
            var size = App.ScreenWidth / 15;
            (sender as Base.Controls.CustomLabel).Margin = new Thickness(size / 4, size / 4, size / 4, size / 4);
        }
    }
}

/*
 * Sizes a popup's layout, save button and images as fractions of the app's screen width, then
 * binds the given view model. The constructor sets sizes once, and the two size-changed handlers
 * reapply fixed sizes to whichever image or grid raised them.
 */
using System;
using Mopups.Pages;

namespace SchoolApp.Base.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectionGroupedPopupPage : PopupPage
    {
        SelectionGroupedViewModel _ViewModel;
        public SelectionGroupedPopupPage(SelectionGroupedViewModel viewModel)
        {
            InitializeComponent();

            _ViewModel = viewModel;

            // A screen width of 400 gives a 40 margin and a 320 layout width.
            var width = App.ScreenWidth / 10;
            MainLayout.Margin = width;
            MainLayout.WidthRequest = App.ScreenWidth - (width * 2);

            // A screen width of 300 gives 20, so the button is 40 high with vertical margins of
            // 10.
            var height = App.ScreenWidth / 15;
            SaveButton.Margin = new Thickness(height, height / 2, height, height / 2);
            SaveButton.HeightRequest = height * 2;

            SubHeaderLabelImage.Margin = new Thickness(height / 2, 0, 0, 0);

            BindingContext = viewModel;
        }

        void CustomImage_SizeChanged(object sender, EventArgs e)
        {
            var size = App.ScreenWidth / 15;

            (sender as Base.Controls.CustomImage).WidthRequest = size;
            (sender as Base.Controls.CustomImage).HeightRequest = size;
        }

        /// <summary>
        /// The grid gets the same margins as the save button, but only one unit of height.
        /// </summary>
        void Grid_SizeChanged(object sender, EventArgs e)
        {
            var height = App.ScreenWidth / 15;
            (sender as Grid).Margin = new Thickness(height, height / 2, height, height / 2);
            (sender as Grid).HeightRequest = height;
        }
    }
}

/*
 * Popup page for a selection view model that sizes its layout, save button, images and grids as
 * fractions of the app's screen width.
 */
using System;
using Mopups.Animations;
using Mopups.Animations;
using Mopups.Pages;
using SchoolApp.Base.Controls;

namespace SchoolApp.Base.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectionPopupPage : PopupPage
    {
        SelectionViewModel _ViewModel;

        public SelectionPopupPage(SelectionViewModel viewModel)
        {
            InitializeComponent();

            _ViewModel = viewModel;

            // Margins take a tenth of the screen width on each side; for a 400-wide screen that
            // gives 40 each and a width of 320.
            var padding = App.ScreenWidth / 10;
            MainLayout.Margin = padding;
            MainLayout.WidthRequest = App.ScreenWidth - (padding * 2);
            // For a 450-wide screen, padding becomes 30, giving 15 vertical margins and a 60-high
            // button.
            padding = App.ScreenWidth / 15;
            SaveButton.Margin = new Thickness(padding, padding / 2, padding, padding / 2);
            SaveButton.HeightRequest = padding * 2;

            BindingContext = viewModel;
        }

        private void CustomImage_SizeChanged(object sender, EventArgs e)
        {
            // Each image is forced square at a fifteenth of the screen width.
            var size = App.ScreenWidth / 15;
            (sender as CustomImage).WidthRequest = size;
            (sender as CustomImage).HeightRequest = size;
        }

        private void Grid_SizeChanged(object sender, EventArgs e)
        {
            var padding = App.ScreenWidth / 15;
            (sender as Grid).Margin = new Thickness(padding, padding / 2, padding, padding / 2);
            (sender as Grid).HeightRequest = padding;
        }
    }
}

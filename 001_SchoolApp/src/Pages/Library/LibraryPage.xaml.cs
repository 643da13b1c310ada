/*
 * Sets up the library screen: the constructor enables the iOS safe area, hides the navigation bar,
 * creates and initializes a LibraryViewModel and binds it to LibraryViewContent. Each time the
 * page appears, it sets the header and back button, then awaits the view model's OnAppearing.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;
using SchoolApp.Pages.Library.Views;
using SchoolApp.Resx;
using SchoolApp.ViewModels.Library;

namespace SchoolApp.Pages.Library
{
    public partial class LibraryPage : ContentPage
    {
        private readonly SchoolApp.ViewModels.Library.LibraryViewModel ViewModel;

        public LibraryPage()
        {
            InitializeComponent();
            this.On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            NavigationPage.SetHasNavigationBar(this, false);
            ViewModel = new LibraryViewModel();
            ViewModel.Init(null);
            LibraryViewContent.SetBindingContext(ViewModel);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            LibraryViewContent.PageHeader = SchoolApp.Resx.ResourceStrings.Library;
            this.LibraryViewContent.ShowBackButton = true;
            // The header and back button are set before this await, so they are in place while the
            // view model's work is still pending.
            await ViewModel.OnAppearing();
        }

    }
}

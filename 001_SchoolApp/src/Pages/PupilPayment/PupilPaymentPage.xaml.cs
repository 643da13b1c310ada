/*
 * Shows the pupil payment page with the iOS safe area turned on and the navigation bar hidden. It
 * passes back-button presses, appearing and disappearing to View, and the value View returns
 * decides whether the back press is handled.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;
using SchoolApp.Base.Helpers;

namespace SchoolApp.Pages.PupilPayment;

public partial class PupilPaymentPage : ContentPage
{
    public PupilPaymentPage()
    {
        InitializeComponent();

		On<iOS>().SetUseSafeArea(true);
		NavigationPage.SetHasNavigationBar(this, false);
    }

    protected override bool OnBackButtonPressed()
    {
        return View.OnBackButtonPressed();
    }


    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await View.OnAppearing();
    }

    protected override async void OnDisappearing()
    {
        base.OnDisappearing();
        await View.OnDisappearing();
    }
}

/*
 * A MAUI page that hides its navigation bar, keeps content in the iOS safe area, and hands
 * back-button, appearing and disappearing events to View after the base calls.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using static Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;

namespace SchoolApp.Pages.PupilPayment2;

public partial class PupilPaymentBalanceListPage : ContentPage
{
  public PupilPaymentBalanceListPage()
  {
    InitializeComponent();
    On<iOS>().SetUseSafeArea(true);
    NavigationPage.SetHasNavigationBar(this, false);
  }

  protected override bool OnBackButtonPressed()
  {
    // View's result is returned as is, so it decides whether MAUI treats the back press as
    // handled.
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

/*
 * A full-screen MAUI page with no navigation bar that stays within the iOS safe area and passes
 * back-button, appearing and disappearing events to its View.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;

namespace SchoolApp.Pages.Workshops;

public partial class WorkshopSelectPage : ContentPage
{
	public WorkshopSelectPage()
	{
		InitializeComponent();
		On<iOS>().SetUseSafeArea(true);
		NavigationPage.SetHasNavigationBar(this, false);
	}

	protected override bool OnBackButtonPressed() 
	{
		// The View's result decides the back press: true consumes it and stops the default
		// navigation.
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

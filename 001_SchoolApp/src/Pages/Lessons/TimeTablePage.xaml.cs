/*
 * Sets up a page that uses the iOS safe area and hides its navigation bar, and passes its
 * appearing and disappearing events on to the embedded TimetableView.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using SchoolApp.Pages.AppTimetable;

using PlatformView = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;

namespace SchoolApp.Pages.Lessons;

public partial class TimetablePage {
	public TimetablePage() {
		InitializeComponent();

		// Keeps page content inside the iOS safe area; this platform setting only affects iOS.
		PlatformView.SetUseSafeArea( On<iOS>(), true );

		NavigationPage.SetHasNavigationBar(this, false);

	}

	protected override async void OnAppearing() {
		base.OnAppearing();

		await TimetableView.OnAppearing();
	}

	protected override async void OnDisappearing() {
		base.OnDisappearing();

		await TimetableView.OnDisappearing();
	}

}

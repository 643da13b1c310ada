namespace SchoolApp.Pages.Pupils;

/// <summary>
/// Page that hosts the class wall view when the wall is opened from a tile or a notification
/// (the main page shows the same view as a tab).
/// </summary>
public partial class ClassWallPage : ContentPage
{
	public ClassWallPage()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);
		View.Initialize(null);
		BindingContext = View.BindingContext;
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

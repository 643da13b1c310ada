using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Resx;
using SchoolApp.ViewModels;

namespace SchoolApp.Pages;

/// <summary>
/// First page of the app: shows the start-up progress of LoadingViewModel and, once it is done,
/// the sign-in choices and the school choice the view model offers.
/// </summary>
public partial class LoadingPage : ContentPage
{
    private readonly LoadingViewModel _ViewModel;
    private bool _Initialized;

    public LoadingPage()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        _ViewModel = new LoadingViewModel();
        _ViewModel.ShowLoginButtons = () => LoginButtons.IsVisible = true;
        _ViewModel.ShowSchoolButton = visible => SchoolButton.IsVisible = visible;
        _ViewModel.ShowSchoolPopup = ShowSchoolPopup;
        BindingContext = _ViewModel;
    }

    /// <summary>
    /// Initialize runs once, when the page first shows: it may replace the application's main
    /// page, which App sets only after this page is created.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (_Initialized)
        {
            return;
        }
        _Initialized = true;
        await _ViewModel.Initialize();
    }

    /// <summary>
    /// Lets the user pick one of the schools the view model loaded; the chosen school becomes the
    /// current one and the sign-in choices appear.
    /// </summary>
    private async void ShowSchoolPopup()
    {
        var schools = _ViewModel.SchoolModels ?? new List<SchoolApp.Shared.Models.SchoolModel>();
        var name = await DisplayActionSheetAsync(ResourceStrings.SelectSchool, ResourceStrings.Cancel, null, schools.Select(s => s.Name).ToArray());
        var school = schools.FirstOrDefault(s => s.Name == name);
        if (school == null)
        {
            return;
        }
        SchoolHelper.SchoolId = school.SchoolID;
        _ViewModel.SchoolName = school.Name;
        ServiceHelper.GetService<IRestServiceClient>().SetSchoolID(school.SchoolID);
        SchoolButton.IsVisible = false;
        LoginButtons.IsVisible = true;
    }
}

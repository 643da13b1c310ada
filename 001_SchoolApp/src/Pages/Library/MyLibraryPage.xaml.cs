/*
 * Shows the user's own library through the shared library view, mirroring the borrowed page but
 * with a MyLibraryViewModel and a different header. The constructor binds the view model once, and
 * every appearance resets the header and back button before awaiting the view model's load.
 */
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;
using SchoolApp.Models;
using SchoolApp.Pages.Library.Views;
using SchoolApp.Resx;
using SchoolApp.ViewModels.Library;

namespace SchoolApp.Pages.Library;

public partial class MyLibraryPage : ContentPage
{
    private readonly MyLibraryViewModel ViewModel;

    public MyLibraryPage(int? id = null, string? userID = null, LibraryResourceInfoAction action = LibraryResourceInfoAction.None)
    {
        InitializeComponent();

        On<iOS>().SetUseSafeArea(true);
        NavigationPage.SetHasNavigationBar(this, false);
        ViewModel = new MyLibraryViewModel(id, userID, action);
        LibraryViewContent.SetBindingContext(ViewModel);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // These are set on every appearance, after InitializeComponent has created
        // LibraryViewContent.
        LibraryViewContent.PageHeader = ResourceStrings.MyLibrary;
        LibraryViewContent.ShowBackButton = true;
        await ViewModel.OnAppearing();
    }
}

/*
 * Shows borrowed library items through the shared library view: the constructor builds a
 * BorrowedLibraryViewModel from the optional id, user ID and action and binds it to
 * LibraryViewContent, and each time the page appears it sets the header and back button, then
 * awaits the view model's own OnAppearing.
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

public partial class BorrowedLibraryPage : ContentPage
{
    private readonly BorrowedLibraryViewModel ViewModel;

    public BorrowedLibraryPage(int? id = null, string? userID = null, LibraryResourceInfoAction action = LibraryResourceInfoAction.None)
    {
        InitializeComponent();

        On<iOS>().SetUseSafeArea(true);
        // The page keeps no navigation bar; its header text and back button come from
        // LibraryViewContent instead.
        NavigationPage.SetHasNavigationBar(this, false);
        ViewModel = new BorrowedLibraryViewModel(id, userID, action);
        LibraryViewContent.SetBindingContext(ViewModel);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        LibraryViewContent.PageHeader = ResourceStrings.BorrowedLibrary;
        LibraryViewContent.ShowBackButton = true;
        await ViewModel.OnAppearing();
    }
}

/*
 * Builds a profile page that creates its own UserProfileViewModel and binds it to three layout
 * sections. When the page is built with an empty navigation stack and the session's style enables
 * it, a logo is added to the header. Each time the page appears, the view model is refreshed in
 * the background.
 */
using System.Drawing;
using Acr.UserDialogs;

using Akavache;

using FFImageLoading;
using FFImageLoading.Maui;

using Microsoft.Maui.Controls.PlatformConfiguration;

using Plugin.Media;
using Plugin.Media.Abstractions;

using SchoolApp.Base.Helpers;
using SchoolApp.Base.Session;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels.Users;

using Syncfusion.Maui.Buttons;

using SchoolDataModel = SchoolApp.Shared.Models.SchoolDataModel;
using ImageSource = Microsoft.Maui.Controls.ImageSource;
using Rectangle = Microsoft.Maui.Graphics.Rect;
using Application = Microsoft.Maui.Controls.Application;
using View = Microsoft.Maui.Controls.View;

namespace SchoolApp.Pages.AppProfile;

public partial class ProfileView 
    : SchoolApp.Base.Page.BaseHeaderView
{
    UserProfileViewModel _ViewModel;
	public ProfileView ()
	{
		InitializeComponent ();

        _ViewModel = new UserProfileViewModel();

        _ViewModel.Init(null);

        // Only these three sections get the view model; the page's own BindingContext is not set
        // here.
        HeaderLayout.BindingContext = _ViewModel;
        InnerLayout.BindingContext = _ViewModel;
        SubHeaderGrid.BindingContext = _ViewModel;

        if(Navigation.NavigationStack.Count == 0)
        {
		    // A missing session, school model or style yields false, so no logo is added.
		    var showLogo = ServiceHelper
			    .GetService<ISession>()?
			    .SchoolDataModel?
			    .AppStyle?
			    .ShowLogoOnMainPage ?? false;
            if(showLogo)
            {
			    var logo = new CachedImage
			    {
				    HorizontalOptions = LayoutOptions.End,
				    VerticalOptions = LayoutOptions.Start,
				    Margin = new Thickness(0, 20, 16, 0),
				    Source = "Logo.png",
				    HeightRequest = 24,
			    };
			    // Placed in row 0, column 0 of the header, aligned to the end and top.
			    HeaderLayout.Add(logo, 0, 0);
            }
        }
    }

    public override Task OnAppearing()
    {
        // The refresh runs on the thread pool and is not awaited, so appearing completes without
        // waiting for it.
        Task.Run(async () =>
        {
            await _ViewModel.RefreshAsync();
        });
        return base.OnAppearing();
    }
}

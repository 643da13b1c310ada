/*
 * Sizes the sign-in page's login button and link labels in proportion to the screen width.
 */
using System;

using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Users
{
	public partial class UserSignInPage : BasePage
	{
		public UserSignInPage()
		{
			// This must run first, because it creates the named controls that the lines below
			// size.
			InitializeComponent();

            // For example, a screen width of 375 gives a margin of 25 and a button height of 50.
            var margin = App.ScreenWidth / 15;

            LoginButton.Margin = new Thickness(margin, 0, margin, margin / 2);
            LoginButton.HeightRequest = margin * 2;

            ForgotPasswordLabel.Margin = new Thickness(margin, margin / 2, margin, margin / 2);
            RegisterNewLabel.Margin = new Thickness(margin, 0, margin, 0);
        }

	}
}

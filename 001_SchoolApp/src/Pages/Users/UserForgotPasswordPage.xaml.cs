/*
 * Code-behind whose constructor only builds the page's XAML-declared interface via
 * InitializeComponent.
 */
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Users
{
	public partial class UserForgotPasswordPage : BasePage
	{
		public UserForgotPasswordPage()
		{
			InitializeComponent();
		}
	}
}

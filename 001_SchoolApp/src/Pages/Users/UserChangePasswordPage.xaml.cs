/*
 * Code-behind whose constructor only loads the page's XAML layout through InitializeComponent.
 */
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Users
{
	public partial class UserChangePasswordPage : BasePage
	{
		public UserChangePasswordPage()
		{
			InitializeComponent();
		}
	}
}

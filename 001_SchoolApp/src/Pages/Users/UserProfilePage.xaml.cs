/*
 * Page deriving from BasePage whose constructor just builds its XAML-declared interface.
 */
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Users;

public partial class UserProfilePage : BasePage
{
    public UserProfilePage()
	{
		InitializeComponent();
    }
    
}

/*
 * Sign-up page code-behind whose constructor builds the controls declared in XAML.
 */
using SchoolApp.Base.Page;
using SchoolApp.Resx;
using Syncfusion.Maui.Buttons;

namespace SchoolApp.Pages.Users;

public partial class UserSignUpPage : BasePage
{
	public UserSignUpPage()
    {
        InitializeComponent();
    }
}

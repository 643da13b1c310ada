/*
 * Login page that receives its view model through the constructor and uses it for bindings.
 */
namespace SchoolApp.Views.Login;

public partial class LoginPage : ContentPage
{
	public LoginPage(SchoolApp.ViewModels.Login.LoginViewModel vm)
	{
        InitializeComponent();
		// Set after InitializeComponent, so bindings declared in the XAML resolve against this
		// view model.
		BindingContext = vm;
	}
}

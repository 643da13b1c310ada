/*
 * Builds the change-password page from its XAML and sizes the save button from the screen width.
 */
using SchoolApp.Base.Page;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Users
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserChangePasswordPage : BasePage
    {
		public UserChangePasswordPage ()
		{
			InitializeComponent ();

			// Integer division truncates: a screen width of 360 gives a margin of 24 on every side
			// and a button height of 48.
			int Marg = App.ScreenWidth / 15;
			SaveButton.Margin = new Thickness(Marg, Marg, Marg, Marg);
			SaveButton.HeightRequest = Marg * 2;
		}
	}
}

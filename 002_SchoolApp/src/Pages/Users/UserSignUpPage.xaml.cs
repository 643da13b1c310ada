/*
 * Sizes the sign-up page's button and header labels in proportion to the screen width once the
 * XAML layout has loaded.
 */
using SchoolApp.Base.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Users
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserSignUpPage
    {
        public UserSignUpPage()
        {

            // Must run first, since the named controls below are created here.
            InitializeComponent();



            // A 375-wide screen gives margin 25 and a 50-high button.
            var margin = (App.ScreenWidth / 15);
            LoginButton.Margin = new Thickness(margin, 0, margin, margin);
            LoginButton.HeightRequest = (margin * 2);

            HeaderLabel.Margin = new Thickness(margin, 0, margin, 0);
            Header2Label.Margin = new Thickness(margin, 0, margin, 0);
        }
    }
}

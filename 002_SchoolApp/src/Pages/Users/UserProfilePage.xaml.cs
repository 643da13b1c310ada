/*
 * Builds the profile page, then sizes its save button from the screen width once
 * InitializeComponent has created that button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Users
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfilePage : Base.Page.BasePage
    {
        public UserProfilePage()
        {
            InitializeComponent();

            // Integer division, so a width of 750 gives a margin of 50 on every side and a button
            // height of 100.
            int margin = App.ScreenWidth / 15;
            SaveButton.Margin = new Thickness(margin, margin, margin, margin);
            SaveButton.HeightRequest = margin * 2;
        }
    }
}

/*
 * Builds the page from its XAML markup and hides the navigation bar.
 */
namespace SchoolApp.Pages.Connection;
using SchoolApp.Resx;

public partial class InternetConnectionPage
{
    public InternetConnectionPage()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
    }
}

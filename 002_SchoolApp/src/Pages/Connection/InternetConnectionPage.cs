/*
 * Shows a page built from its compiled XAML layout, with the navigation bar hidden.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Connection
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InternetConnectionPage : ContentPage
	{
		public InternetConnectionPage()
		{
			InitializeComponent();
			// This only changes what is shown when the page sits inside a NavigationPage.
			NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}

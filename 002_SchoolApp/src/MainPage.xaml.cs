/*
 * Content page whose code-behind only loads its XAML layout.
 */
using Xamarin.Forms;

namespace SchoolApp
{
	public partial class MainPage : ContentPage
	{
		public MainPage()
		{
			InitializeComponent();
		}
	}
}

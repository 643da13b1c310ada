/*
 * The same pattern for a second BaseListPage subclass: the constructor does nothing beyond loading
 * its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SchoolApp.Base.Page;
using SchoolApp.Base.Controls;
using SchoolApp.Extensions;

namespace SchoolApp.Pages.Classes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClassListPage : BaseListPage
	{
		public ClassListPage()
		{
			InitializeComponent();
		}
	}
}

/*
 * Code-behind for a list page built on BaseListPage, whose constructor only loads the page's
 * compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SchoolApp.Base.Page;
using SchoolApp.Base.Controls;
using SchoolApp.Extensions;

namespace SchoolApp.Pages.ClassRooms
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClassRoomListPage : BaseListPage
	{
		public ClassRoomListPage()
		{
			InitializeComponent();
		}
	}
}

/*
 * A compiled-XAML page deriving from BasePopupPage whose controls bind to the supplied book view
 * model.
 */
using SchoolApp.Base.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Library
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BookPopupPage : BasePopupPage
	{
		public BookPopupPage(BookViewModel bookViewModel)
		{
			InitializeComponent();
			// Set after InitializeComponent, so the XAML-created controls exist to bind to it.
			BindingContext = bookViewModel;
		}
	}
}

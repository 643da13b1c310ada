/*
 * Drawer popup bound to the given filter view model, with its list row set to half the screen
 * height.
 */
namespace SchoolApp.Pages.Library.Popups;
using SchoolApp.Base.Popups;
using SchoolApp.Resx;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LibraryFilterPopupPage : DrawerPopupPage
{

	private LibraryFilterViewModel ViewModel;
	public LibraryFilterPopupPage(LibraryFilterViewModel viewModel)
	{
		InitializeComponent();
		this.BindingContext = ViewModel = viewModel;
		// ListRow exists only after InitializeComponent; for example, a screen height of 800 gives
		// a row height of 400.
		ListRow.Height = App.ScreenHeight / 2;
	}
}

/*
 * Creates a popup page whose XAML bindings resolve against the view model passed in.
 */
namespace SchoolApp.Base.Popups;

public partial class NotificationListPopupPage : BasePopupPage
{
	public NotificationListPopupPage(NotificationListViewModel viewModel)
	{
		InitializeComponent();

        BindingContext = viewModel;
	}
}

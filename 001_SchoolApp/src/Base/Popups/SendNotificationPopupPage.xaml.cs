
/*
 * Builds the popup's XAML-defined UI and binds it to the supplied view model.
 */
namespace SchoolApp.Base.Popups;

public partial class SendNotificationPopupPage : BasePopupPage
{
    public SendNotificationPopupPage(SendNotificationViewModel viewModel)
    {
        InitializeComponent();
        // Bindings declared in the XAML resolve against this view model.
        BindingContext = viewModel;
    }
}

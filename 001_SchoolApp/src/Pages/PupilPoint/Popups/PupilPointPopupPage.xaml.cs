/*
 * Popup page that loads its XAML layout and binds to the supplied view model.
 */
using SchoolApp.Base.Popups;

namespace SchoolApp.Pages.PupilPoint.Popups;

public partial class PupilPointPopupPage : BasePopupPage
{
    public PupilPointPopupPage(PupilPointViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}

using SchoolApp.Base.Popups;

namespace SchoolApp.Pages.PupilPoint.Popups;

/// <summary>
/// Popup listing the history of one point type: date and points, with the comment where the
/// type shows comments.
/// </summary>
public partial class PupilPointDetailsPopupPage : BasePopupPage
{
    public PupilPointDetailsPopupPage(PupilPointDetailsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}

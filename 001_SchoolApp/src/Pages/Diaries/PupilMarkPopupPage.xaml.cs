using SchoolApp.Base.Popups;

namespace SchoolApp.Pages.Diaries;

/// <summary>
/// Popup listing a subject's marks with their dates, topics and comments, filtered by mark type.
/// </summary>
public partial class PupilMarkPopupPage : BasePopupPage
{
    public PupilMarkPopupPage(PupilMarkViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}

using SchoolApp.Base.Page;

namespace SchoolApp.Pages.PupilPoint;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class PupilPointListPage : BasePage
{
    public PupilPointListPage()
    {
        InitializeComponent();
    }
}

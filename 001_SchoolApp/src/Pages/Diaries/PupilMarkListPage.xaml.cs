using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Diaries;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class PupilMarkListPage : BasePage
{
    public PupilMarkListPage()
    {
        InitializeComponent();
    }
}

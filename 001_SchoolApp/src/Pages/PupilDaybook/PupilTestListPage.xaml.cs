using SchoolApp.Base.Page;

namespace SchoolApp.Pages.PupilDaybook;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class PupilTestListPage : BasePage
{
    public PupilTestListPage()
    {
        InitializeComponent();
    }
}

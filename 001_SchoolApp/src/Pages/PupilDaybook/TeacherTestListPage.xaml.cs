using SchoolApp.Base.Page;

namespace SchoolApp.Pages.PupilDaybook;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class TeacherTestListPage : BasePage
{
    public TeacherTestListPage()
    {
        InitializeComponent();
    }
}

using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Teachers;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class TeacherHomeworkListPage : BasePage
{
    public TeacherHomeworkListPage()
    {
        InitializeComponent();
    }
}

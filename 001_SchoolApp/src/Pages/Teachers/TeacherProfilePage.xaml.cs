using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Teachers;

/// <summary>
/// Plain page of its view model: its main texts and the commands as buttons.
/// </summary>
public partial class TeacherProfilePage : BasePage
{
    public TeacherProfilePage()
    {
        InitializeComponent();
    }
}

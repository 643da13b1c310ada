using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Course;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class PupilCourseListPage : BasePage
{
    public PupilCourseListPage()
    {
        InitializeComponent();
    }
}

using SchoolApp.Base.Page;

namespace SchoolApp.Pages.UserTasks;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class UserTaskListPage : BasePage
{
    public UserTaskListPage()
    {
        InitializeComponent();
    }
}

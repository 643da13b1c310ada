using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Polls;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class PollListPage : BasePage
{
    public PollListPage()
    {
        InitializeComponent();
    }
}

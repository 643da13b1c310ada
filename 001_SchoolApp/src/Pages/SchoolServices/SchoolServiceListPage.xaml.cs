using SchoolApp.Base.Page;

namespace SchoolApp.Pages.SchoolServices;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class SchoolServiceListPage : BasePage
{
    public SchoolServiceListPage()
    {
        InitializeComponent();
    }
}

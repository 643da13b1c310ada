using SchoolApp.Base.Page;

namespace SchoolApp.Pages.SchoolServices;

/// <summary>
/// Plain page of its view model: its main texts and the commands as buttons.
/// </summary>
public partial class SchoolServicePage : BasePage
{
    public SchoolServicePage()
    {
        InitializeComponent();
    }
}

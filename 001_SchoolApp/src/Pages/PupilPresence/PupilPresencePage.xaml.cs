using SchoolApp.Base.Page;

namespace SchoolApp.Pages.PupilPresence;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class PupilPresencePage : BasePage
{
    public PupilPresencePage()
    {
        InitializeComponent();
    }
}

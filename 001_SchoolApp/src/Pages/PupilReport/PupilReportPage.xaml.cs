using SchoolApp.Base.Page;

namespace SchoolApp.Pages.PupilReport;

/// <summary>
/// Plain page of its view model: its main texts and the commands as buttons.
/// </summary>
public partial class PupilReportPage : BasePage
{
    public PupilReportPage()
    {
        InitializeComponent();
    }
}

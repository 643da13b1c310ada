using SchoolApp.Base.Page;

namespace SchoolApp.Pages.PupilPayment;

/// <summary>
/// Plain page of its view model: its main texts and the commands as buttons.
/// </summary>
public partial class PupilPaymentBalancePage : BasePage
{
    public PupilPaymentBalancePage()
    {
        InitializeComponent();
    }
}

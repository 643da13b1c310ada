using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Loyalty;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class LoyaltyPointsPage : BasePage
{
    public LoyaltyPointsPage()
    {
        InitializeComponent();
    }
}

using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Meals;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class MenuPupilPosterOverviewPage : BasePage
{
    public MenuPupilPosterOverviewPage()
    {
        InitializeComponent();
    }
}

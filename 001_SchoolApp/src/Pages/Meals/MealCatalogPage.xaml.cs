using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Meals;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class MealCatalogPage : BasePage
{
    public MealCatalogPage()
    {
        InitializeComponent();
    }
}

using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Workshops;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class WorkshopClassPage : BasePage
{
    public WorkshopClassPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Called by the view model from its Init, so the page binds to it.
    /// </summary>
    public void Init(SchoolApp.ViewModels.Workshops.WorkshopClassViewModel viewModel)
    {
        BindingContext = viewModel;
    }
}

using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Course;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class ParentCourseListPage : BasePage
{
    public ParentCourseListPage()
    {
        InitializeComponent();

        // Opened with new (no view model from navigation), so the page sets up its own view model
        // the way PageNavigation does.
        var viewModel = new SchoolApp.ViewModels.Course.ParentCourseListViewModel();
        viewModel.CurrentPage = this;
        viewModel.Init(null);
        viewModel.WireEvents(this);
        BindingContext = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await ((SchoolApp.ViewModels.Course.ParentCourseListViewModel)BindingContext).OnAppearing();
    }
}

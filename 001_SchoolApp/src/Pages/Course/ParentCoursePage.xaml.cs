using SchoolApp.Base.Controls.ListView;
using SchoolApp.ViewModels.Course;

namespace SchoolApp.Pages.Course;

public partial class ParentCoursePage
{
    private readonly ParentCourseViewModel ViewModel;

    public ParentCoursePage(int courseID, string courseName)
    {
        InitializeComponent();

        // Swaps in an animated selection controller on the list before the view model is bound.
        listView.SelectionController = new AnimationSelectionController(listView);
        // Each height reported through this callback is copied onto the list, so the list's height
        // follows it.
        BaseContentHeightChanged = height => { listView.HeightRequest = height; };
        BindingContext = ViewModel = new ParentCourseViewModel(courseID, courseName);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Runs after the base handler each time the page appears.
        await ViewModel.OnAppearing();
    }
}

/*
 * Hosts the workshop pupil selection view and binds it to the view model passed to the
 * constructor.
 */
using SchoolApp.Base.Page;
using SchoolApp.ViewModels.Lessons;

namespace SchoolApp.Pages.Lessons
{
    public partial class SelectWorkshopPupilPage : BasePage
    {
        public SelectWorkshopPupilPage(SelectWorkshopPupilViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}

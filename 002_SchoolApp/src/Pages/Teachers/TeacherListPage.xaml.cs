/*
 * Constructor just loads the page's XAML-defined layout via InitializeComponent.
 */
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Teachers
{
    public partial class TeacherListPage : BasePage
    {
        public TeacherListPage()
        {
            InitializeComponent();
        }
    }
}

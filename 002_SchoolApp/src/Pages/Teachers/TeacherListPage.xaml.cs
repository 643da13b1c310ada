using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Teachers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeacherListPage : BaseListPage
    {
        public TeacherListPage()
        {
            // InitializeComponent loads the XAML that sets the header and row template, so it must
            // run before anything touches those members.
            InitializeComponent();
        }
    }
}

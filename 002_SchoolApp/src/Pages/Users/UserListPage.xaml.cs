using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Users
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserListPage : BaseListPage
    {
        public UserListPage()
        {
            // InitializeComponent loads the XAML-defined header settings and row template; keep it
            // first.
            InitializeComponent();
        }
    }
}

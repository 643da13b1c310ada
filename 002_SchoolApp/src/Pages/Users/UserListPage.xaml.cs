/*
 * Code-behind for a compiled-XAML page deriving from BaseListPage; it adds only markup loading.
 */
using SchoolApp.Base.Page;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Users
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserListPage : BaseListPage
    {
        public UserListPage()
        {
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}

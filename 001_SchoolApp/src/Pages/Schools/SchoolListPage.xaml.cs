/*
 * Page code-behind deriving from BasePage; its constructor only builds the XAML-compiled layout.
 */
using SchoolApp.Base.Page;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Schools
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchoolListPage : BasePage
    {
        public SchoolListPage()
        {
            InitializeComponent();
        }
    }
}

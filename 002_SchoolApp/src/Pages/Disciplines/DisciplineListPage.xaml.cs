/*
 * Code-behind for a list page built on BaseListPage, with its XAML layout compiled at build time.
 */
using SchoolApp.Base.Page;
using SchoolApp.Base.Settings;
using SchoolApp.Models.Disciplines;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Disciplines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisciplineListPage : BaseListPage
    {
        public DisciplineListPage()
        {
            // Creates the controls declared in the paired XAML file; without this call the page
            // shows nothing.
            InitializeComponent();
        }
    }
}

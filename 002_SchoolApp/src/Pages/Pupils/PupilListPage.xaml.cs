/*
 * Pupil list page code-behind on the shared list page base; it adds only XAML loading.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Pupils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PupilListPage : Base.Page.BaseListPage
    {
        public PupilListPage()
        {
            InitializeComponent();
        }
    }
}

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsListPage : Base.Page.BaseListPage
    {
        public NewsListPage()
        {
            // Loads the XAML, where each card binds to the whole list item.
            InitializeComponent();
        }
    }
}

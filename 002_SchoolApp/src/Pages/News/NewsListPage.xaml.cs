
/*
 * News list page code-behind; its constructor only loads the XAML layout.
 */
namespace SchoolApp.Pages.News
{
    public partial class NewsListPage : Base.Page.BasePage
    {
        public NewsListPage()
        {
            InitializeComponent();
        }
    }
}

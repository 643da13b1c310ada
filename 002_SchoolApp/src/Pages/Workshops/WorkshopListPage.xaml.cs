/*
 * Code-behind for the workshop list page; its constructor only loads the compiled XAML, and list
 * behaviour comes from BaseListPage.
 */
namespace SchoolApp.Pages.Workshops
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using SchoolApp.Utils;
    using SchoolApp.Base.Page;
    using SchoolApp.Shared.ViewModels;
    using SchoolApp.Controls.ToolbarItems;
    using Plugin.CurrentActivity;
    using SchoolApp.Base.Controls;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkshopListPage : BaseListPage
    {
        public WorkshopListPage()
        {
            InitializeComponent();
        }
    }
}

namespace SchoolApp.Pages.Workshops
{
    using SchoolApp.Base.Page;
    using SchoolApp.Base.Controls;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkshopListPage : BaseListPage
    {
        /// <summary>
        /// Header text, item layout and bindings to each club's Name and Times are all declared in
        /// the XAML.
        /// </summary>
        public WorkshopListPage()
        {
            InitializeComponent();
        }
    }
}

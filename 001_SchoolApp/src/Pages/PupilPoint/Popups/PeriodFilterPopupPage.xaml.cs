/*
 * Drawer popup page whose XAML view binds to the period filter view model it receives.
 */
using SchoolApp.Base.Popups;

namespace SchoolApp.Pages.PupilPoint.Popups
{
    public partial class PeriodFilterPopupPage : DrawerPopupPage
    {
        public PeriodFilterPopupPage(PeriodFilterViewModel viewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML-created controls inherit this view model
            // as their binding source.
            BindingContext = viewModel;
        }
    }
}

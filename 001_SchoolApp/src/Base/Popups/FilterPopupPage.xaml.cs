/*
 * Drawer popup showing a filter view model, with its list row sized from screen height.
 */
using SchoolApp.ViewModels.Popups;

namespace SchoolApp.Base.Popups;
public partial class FilterPopupPage : DrawerPopupPage
{
    public FilterPopupPage(FilterViewModel viewModel)
    {
        InitializeComponent();

        BindingContext = viewModel;

        // A screen height of 800 gives a row height of 450.
        ListRow.Height = App.ScreenHeight / 2 + 50;
    }
}

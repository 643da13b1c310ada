/*
 * Builds the XAML page, then binds it to the injected AdminDashboardViewModel.
 */
using SchoolApp.ViewModels.Admin;

namespace SchoolApp.Views.Admin;

public partial class AdminMorePage : ContentPage
{
    public AdminMorePage(AdminDashboardViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}

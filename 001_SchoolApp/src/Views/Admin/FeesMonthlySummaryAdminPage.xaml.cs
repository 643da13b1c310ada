/*
 * Page that receives its view model through the constructor and binds to it.
 */
using SchoolApp.ViewModels.Admin;

namespace SchoolApp.Views.Admin;

public partial class FeesMonthlySummaryAdminPage : ContentPage
{
    public FeesMonthlySummaryAdminPage(FeesMonthlySummaryAdminViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}

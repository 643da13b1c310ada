using SchoolApp.ViewModels.Admin;

namespace SchoolApp.Views.Admin;

/// <summary>
/// Code-behind for the Auto Concession page. Bound to AutoConcessionViewModel.
/// </summary>
public partial class AutoConcessionPage : ContentPage
{
    public AutoConcessionPage(AutoConcessionViewModel vm)
    {
        InitializeComponent();
        // The view model arrives through the constructor, so this page must be resolved through
        // dependency injection.
        BindingContext = vm;
    }
}

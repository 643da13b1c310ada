/*
 * Builds the page's XAML layout, then binds it to the supplied view model.
 */
using SchoolApp.ViewModels.Admin;

namespace SchoolApp.Views.Admin;

public partial class DailySummaryPage : ContentPage
{
    public DailySummaryPage(DailySummaryViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}

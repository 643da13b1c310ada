/*
 * Shows a popup bound to a payment statistics view model, loading unfiltered data when it appears
 * and reloading by month when the month combo box selection changes. The handler is attached after
 * the initial load finishes.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Services;
using Syncfusion.Maui.Inputs;
using System.Diagnostics.CodeAnalysis;

namespace SchoolApp.Pages.PupilPayment;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MenuPaymentStatisticsPopupPage : BasePopupPage
{
    private MenuPaymentStatisticsViewModel _Model;
 
 

    public MenuPaymentStatisticsPopupPage(MenuPaymentStatisticsViewModel model)
    {
        InitializeComponent();
        BindingContext = _Model = model;
    }


    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Null asks the model for data without a month filter.
        await _Model.Filter(null);
        comboMonth.SelectionChanged += ComboMonth_SelectionChanged;
    }

    private async void ComboMonth_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
    {
        var result = (MonthModel)(comboMonth.SelectedItem);
        // A cleared selection keeps the current data.
        if (result != null)
        {
            await _Model.Filter(result.Id);
        }
    }
}

/*
 * Payment widget view that binds to its own view model, passes the load-finished callback through
 * to it, and starts a background refresh when initialized.
 */
using CommunityToolkit.Maui.Core;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Pages.AppWidgets;

public partial class PaymentWidgetView : ContentView, IWidgetView, IPlacementWidgetView
{
    private readonly PaymentWidgetViewModel _ViewModel;
    public PaymentWidgetView()
    {
        InitializeComponent();
        BindingContext = _ViewModel = new();
    }

    public bool RequireLoad => true;

    public Action<bool> OnLoadFinished
    {
        // The callback is stored on the view model.
        get => _ViewModel.OnLoadFinished;
        set => _ViewModel.OnLoadFinished = value;
    }

    public void SetWidgetPlacement(WidgetPlacement placement)
    {

    }

    public void Initialize(BaseWidget widget)
    {
        // Initialize returns before the refresh finishes.
        Task.Run(async () =>
        {
            await _ViewModel.RefreshAsync();
        });
    }
}

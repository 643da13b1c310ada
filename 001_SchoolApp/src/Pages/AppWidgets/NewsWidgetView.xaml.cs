using SchoolApp.Pages.AppWidget;
using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Pages.AppWidgets;

public partial class NewsWidgetView : ContentView, IWidgetView, IPlacementWidgetView
{
    private readonly NewsWidgetViewModel _ViewModel;

    public NewsWidgetView()
    {
        InitializeComponent();
        BindingContext = _ViewModel = new();
    }

    public bool RequireLoad => true;

    /// <summary>
    /// Forwards to the view model, so a handler set here is the one it holds.
    /// </summary>
    public Action<bool> OnLoadFinished
    {
        get => _ViewModel.OnLoadFinished;
        set => _ViewModel.OnLoadFinished = value;
    }

    public void SetWidgetPlacement(WidgetPlacement placement)
    {

    }

    /// <summary>
    /// The news widget carries no settings of its own, so the widget argument is not used; the
    /// refresh runs off the UI thread and reports through OnLoadFinished.
    /// </summary>
    public void Initialize(BaseWidget widget)
    {
        Task.Run(async () =>
        {
            await _ViewModel.RefreshAsync();
        });
    }
}

/*
 * Shows a notification list in a widget and grows its row to fit the list's full content height.
 * The constructor sends both the view model's data-updated callback and any list property change
 * to the same resize step; Initialize starts the refresh on a background task.
 */
using System.Reflection;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Shared.Models.App.Page;
using Syncfusion.Maui.ListView.Helpers;

namespace SchoolApp.Pages.AppWidgets;

public partial class ParentNotificationWidgetView : ContentView, IWidgetView, IPlacementWidgetView
{
    ParentNotificationWidgetViewModel _ViewModel;

    public ParentNotificationWidgetView()
    {
        InitializeComponent();
        
        BindingContext = _ViewModel = new ParentNotificationWidgetViewModel();
        // The view model calls this after new data arrives, so the row can resize to the new
        // content.
        _ViewModel.DataUpdated = DataUpdated;

        ItemList.PropertyChanged += ListView_LayoutChanged;
    }

    public bool RequireLoad => true;
    public Action<bool> OnLoadFinished
    {
        get => _ViewModel.OnLoadFinished;
        set => _ViewModel.OnLoadFinished = value;
    }

    public void SetWidgetPlacement(WidgetPlacement placement)
    {
    }

    public void Initialize(BaseWidget widget)
    {
        Task.Run(async () => await _ViewModel.RefreshAsync());
    }

    private void ListView_LayoutChanged(object sender, EventArgs e)
    {
        DataUpdated();
    }

    private void DataUpdated()
    {
        var container = ItemList.GetVisualContainer();
        // The TotalExtent property is looked up by name at runtime, so it must exist on the
        // container's type.
        var totalExtent = (double)container.GetType().GetRuntimeProperties()
                .FirstOrDefault(container => container.Name == "TotalExtent")
                .GetValue(container);
        if (totalExtent > 0)
        {
            // An extent of 200 gives a row height of 232; a zero extent leaves the height
            // unchanged.
            ListRow.Height = totalExtent + 32;
        }
    }
}

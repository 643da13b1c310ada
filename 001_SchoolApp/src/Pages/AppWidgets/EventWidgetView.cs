/*
 * Keeps a list row's height matched to the event list's content. Each property change on the list,
 * and each data update from the view model, reads the list's total content extent and sets the row
 * height to it. When that extent is zero, the row instead gets the height of a measured sample
 * text plus padding. Initialize sets the view model as binding context and wires its update
 * callback to the resize.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Services;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Shared.Models.App.Page;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;
using System.Reflection;

namespace SchoolApp.Pages.AppWidgets;

public partial class EventWidgetView : ContentView, IWidgetView
{
    private double? emptyTextSize;

    public EventWidgetView()
    {
        InitializeComponent();
        // Any property change on the list, not only layout ones, triggers a resize.
        listView.PropertyChanged += ListView_LayoutChanged;
    }

    private void ListView_LayoutChanged(object sender, EventArgs e)
    {
        DataUpdated();
    }

    public bool RequireLoad { get; }

    public Action<bool> OnLoadFinished { get; set; }

    public void Initialize(BaseWidget widget)
    {
        var viewModel = new EventWidgetViewModel();
        viewModel.DataUpdated = DataUpdated;
        viewModel.VisibleAmount = (widget as EventsWidget).VisibleAmount;
        BindingContext = viewModel;
    }

    private void DataUpdated()
    {
        VisualContainer container = SfListViewHelper.GetVisualContainer(listView);
        // Finds the container's TotalExtent property by name at runtime and reads its value.
        var totalExtent = (double)container.GetType().GetRuntimeProperties()
            .FirstOrDefault(property => property.Name == "TotalExtent")
            .GetValue(container);

        if (totalExtent > 0)
        {
            ListRow.Height = totalExtent;
            // Refreshes the list so it lays out again in the new row height.
            listView.RefreshView();
            return;
        }

        // With no content, e.g. a measured text height of 20 gives a row of 28.
        ListRow.Height = GetEmptyTextSize() + 8;
    }

    private double GetEmptyTextSize()
    {
        // Measured on the first call only; later calls reuse the cached height.
        if (!emptyTextSize.HasValue)
        {
            var fontFamily = "MediumFontFamily";
            // Measures the sample text at screen width and font size 16.
            TextSize size = ServiceHelper.GetService<ITextMeterService>().MeasureTextSize("No", App.ScreenWidth, 16, fontFamily);
            emptyTextSize = size.Height;
        }

        return emptyTextSize.Value;
    }
}

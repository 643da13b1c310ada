/*
 * Sizes the timetable widget's list row to fit its content. Initialize attaches a view model whose
 * DataUpdated callback, like every list property change, triggers a resize. The resize reads the
 * list's total content extent through reflection. An empty list instead gets the height of one
 * measured line of text.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Base.Services;
using System;
using System.Linq;
using SchoolApp.Base.Helpers;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Shared.Models.App.Page;
using System.Reflection;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;

namespace SchoolApp.Pages.AppWidgets;

[XamlFilePath("Pages\\AppCalendarWidgets\\TimetableWidgetView.xaml")]
public partial class TimetableWidgetView : ContentView, IWidgetView
{
    private double? emptyTextSize = null;
    public TimetableWidgetView()
    {
        InitializeComponent();
        // Any property change on the list runs DataUpdated, so the row height is recomputed often.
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
        var viewModel = new TimetableWidgetViewModel();
        viewModel.DataUpdated = DataUpdated;
        viewModel.VisibleAmount = (widget as TimetableWidget).VisibleAmount;
        BindingContext = viewModel;
    }

    private void DataUpdated()
    {
        var container = listView.GetVisualContainer();
        // GetRuntimeProperties also returns non-public properties, so TotalExtent is reachable
        // here.
        var height = (double)container.GetType().GetRuntimeProperties().FirstOrDefault(container => container.Name == "TotalExtent").GetValue(container);
        if (height > 0)
        {
            ListRow.Height = height;
            listView.RefreshView();
        }
        else
        {
            // An empty list shows one line, so a measured height of 20 gives a row of 28.
            ListRow.Height = GetEmptyTextSize() + 8;
        }
    }

    private double GetEmptyTextSize()
    {
        // The text is measured once and then cached for the life of this view.
        if (!emptyTextSize.HasValue)
        {
            const string fontFamily = "MediumFontFamily";
            var size = ServiceHelper.GetService<ITextMeterService>().MeasureTextSize("No", App.ScreenWidth, 16, fontFamily);
            emptyTextSize = size.Height;
        }

        return emptyTextSize.Value;
    }
}

/*
 * Sizes a list-based widget view to fit its content. Initialize binds a view model whose callback,
 * along with every property change on the list, runs DataUpdated. That reads the list container's
 * total extent by reflection and sets the row height to it, or, when the extent is zero, to the
 * cached height of measured text plus 8.
 */
using SchoolApp.Shared.Models.App.Page;
using System;
using System.Linq;
using System.Reflection;
using Syncfusion.Maui.ListView.Helpers;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Services;

namespace SchoolApp.Pages.AppWidgets;

public partial class WorkshopsWidgetView : Microsoft.Maui.Controls.ContentView, IWidgetView
{
    public WorkshopsWidgetView()
    {
        this.InitializeComponent();
        // Any property change on the list, not only a layout change, re-runs the row sizing.
        this.listView.PropertyChanged += ListView_LayoutChanged;
    }

    private double? emptyTextSize;

    private void ListView_LayoutChanged(object sender, EventArgs e)
    {
        this.DataUpdated();
    }

    public bool RequireLoad { get; }

    public Action<bool> OnLoadFinished { get; set; }

    public void Initialize(BaseWidget widget)
    {
        var model = new WorkshopsWidgetViewModel
        {
            DataUpdated = this.DataUpdated,
            VisibleAmount = (widget as SchoolApp.Shared.Models.App.Page.WorkshopsWidget).VisibleAmount,
        };

        this.BindingContext = model;
    }

    private void DataUpdated()
    {
        var container = SfListViewHelper.GetVisualContainer(this.listView);

        // TotalExtent is looked up by name among the container's runtime properties, which include
        // non-public ones.
        double totalExtent = (double)container.GetType()
            .GetRuntimeProperties()
            .FirstOrDefault(container => container.Name == "TotalExtent")
            .GetValue(container);

        if (totalExtent > 0)
        {
            this.ListRow.Height = totalExtent;
            this.listView.RefreshView();
        }
        else
        {
            this.ListRow.Height = this.GetEmptyTextSize() + 8; //Empty summary padding 10-2
        }
    }

    private double GetEmptyTextSize()
    {
        // Text is measured only on the first call; later calls return the stored height.
        if (emptyTextSize == null)
        {
            var fontFamily = "MediumFontFamily";
            var result = ServiceHelper.GetService<ITextMeterService>().MeasureTextSize("No", App.ScreenWidth, 16, fontFamily);
            emptyTextSize = result.Height;
        }

        return emptyTextSize.Value;
    }
}

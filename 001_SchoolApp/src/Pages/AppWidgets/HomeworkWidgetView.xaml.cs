/*
 * Sizes the row holding a homework list so it fits the list's content. Initialize binds a view
 * model whose update callback runs DataUpdated, and so does any property change on the list.
 * DataUpdated reads the list's TotalExtent by reflection and uses it as the row height, or a
 * measured one-line text height when it is zero.
 */
using System.Reflection;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Services;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Shared.Models.App.Page;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;

namespace SchoolApp.Pages.AppWidgets;

public partial class HomeworkWidgetView : ContentView, IWidgetView
{
    // Variables
    private double? emptyTextSize = null;

    // Constructor
    public HomeworkWidgetView()
	{
		InitializeComponent();
		// Fires on every property change of the list, not only layout changes.
		listView.PropertyChanged += ListView_LayoutChanged;
	}

	// Functions
	private void ListView_LayoutChanged(object sender, EventArgs e)
	{
        DataUpdated();
    }

    public bool RequireLoad { get; }
    public Action<bool> OnLoadFinished { get; set; }
	public void Initialize(BaseWidget widget)
	{
		var vm = new HomeworkWidgetViewModel();
		vm.DataUpdated = DataUpdated;
		vm.VisibleAmount = (widget as HomeworksWidget).VisibleAmount;
		BindingContext = vm;
	}
    private void DataUpdated()
    {
		// Adjust the List height
		VisualContainer container = listView.GetVisualContainer();
		// Finds the runtime property named TotalExtent and unboxes it as a double.
		var totalExtent = (double)container.GetType().GetRuntimeProperties().FirstOrDefault(container => container.Name == "TotalExtent").GetValue(container);
		if (totalExtent > 0) {
			ListRow.Height = totalExtent;
			listView.RefreshView();
        }
		else
		{
            // Gives an empty list room for one line of 16-size text plus 8 units.
            ListRow.Height = GetEmptyTextSize() + 8;
        }
    }

    double GetEmptyTextSize()
    {
        // Measured once per view, then reused from the cached field.
        if (!emptyTextSize.HasValue)
        {
            string MediumFontFamily = "MediumFontFamily";
            TextSize textSize = ServiceHelper.GetService<ITextMeterService>().MeasureTextSize("No", App.ScreenWidth, 16, MediumFontFamily);
            emptyTextSize = textSize.Height;
        }
        return emptyTextSize.Value;
    }
}

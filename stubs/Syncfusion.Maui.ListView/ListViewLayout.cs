// Stand-in for Syncfusion.Maui.ListView's ListViewLayout, LinearLayout and GridLayout: how many items a row
// holds, and scrolling a row into view.
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.ListView
{
    public abstract class ListViewLayout : BindableObject
    {
        internal SfListView ListView { get; set; }

        internal virtual int Span => 1;

        public void ScrollToRowIndex(int rowIndex, bool disableAnimation = false)
        {
            ListView?.ScrollToRow(rowIndex, ScrollToPosition.Start, !disableAnimation);
        }
    }

    public class LinearLayout : ListViewLayout
    {
    }

    public class GridLayout : ListViewLayout
    {
        public static readonly BindableProperty SpanCountProperty =
            BindableProperty.Create(nameof(SpanCount), typeof(int), typeof(GridLayout), 2,
                propertyChanged: (b, o, n) => ((GridLayout)b).ListView?.RefreshView());

        public int SpanCount { get => (int)GetValue(SpanCountProperty); set => SetValue(SpanCountProperty, value); }

        internal override int Span => Math.Max(1, SpanCount);
    }

    public class ListViewLoadMoreIndicator : ActivityIndicator
    {
    }
}

// Stand-in for Syncfusion.Maui.ListView's item views and VisualContainer: the rows the list builds from its
// templates, and the layout that holds them.
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.ListView
{
    public class ListViewItem : ContentView
    {
        public ItemType ItemType { get; internal set; }

        public object DataItem => BindingContext;
    }

    public class ListViewHeaderItem : ListViewItem
    {
    }

    public class ListViewFooterItem : ListViewItem
    {
    }

    public class ListViewGroupHeaderItem : ListViewItem
    {
    }

    public class VisualContainer : Grid
    {
        /// <summary>The summed height (or width, when horizontal) of all rows the list holds.</summary>
        public double TotalExtent
        {
            get
            {
                bool horizontal = Parent is ScrollView scroll && scroll.Orientation == ScrollOrientation.Horizontal;
                return Children.OfType<View>()
                    .Where(child => child.IsVisible)
                    .GroupBy(child => horizontal ? GetColumn((BindableObject)child) : GetRow((BindableObject)child))
                    .Sum(line => line.Max(child => Extent(child, horizontal)));
            }
        }

        static double Extent(View child, bool horizontal)
        {
            double size = horizontal ? child.Width : child.Height;
            if (size > 0)
                return size;
            var request = child.Measure(double.PositiveInfinity, double.PositiveInfinity);
            return horizontal ? request.Width : request.Height;
        }
    }
}

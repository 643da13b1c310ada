// Stand-in for Syncfusion.Maui.ListView.Helpers' SfListViewHelper: hands out the layout that holds a list's rows.
namespace Syncfusion.Maui.ListView.Helpers
{
    public static class SfListViewHelper
    {
        public static VisualContainer GetVisualContainer(this SfListView listView)
        {
            return listView.Container;
        }
    }
}

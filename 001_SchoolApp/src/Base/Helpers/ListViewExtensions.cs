using Syncfusion.Maui.ListView;

namespace SchoolApp.Base.Helpers
{
    public static class ListViewExtensions
    {
        /// <summary>
        /// Brings the last row, the newest message, into view when the list has any rows.
        /// </summary>
        public static void ScrollToLastItem(this SfListView listView)
        {
            var count = listView.DataSource.DisplayItems.Count;
            if (count > 0)
            {
                listView.ScrollTo(listView.DataSource.DisplayItems[count - 1], ScrollToPosition.End, false);
            }
        }
    }
}

// Stand-in for Syncfusion.Maui.ListView's SelectionController: turns a tapped row into the list's selection
// by its SelectionMode and marks the selected rows.
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.ListView
{
    public class SelectionController
    {
        public SelectionController(SfListView listView)
        {
            ListView = listView;
        }

        protected SfListView ListView { get; }

        internal void HandleTap(ListViewItem item)
        {
            if (item.ItemType != ItemType.Record)
                return;
            var data = item.DataItem;
            switch (ListView.SelectionMode)
            {
                case SelectionMode.None:
                    return;
                case SelectionMode.Single:
                    ListView.SelectedItem = data;
                    break;
                case SelectionMode.SingleDeselect:
                    ListView.SelectedItem = Equals(ListView.SelectedItem, data) ? null : data;
                    break;
                case SelectionMode.Multiple:
                    if (!ListView.SelectedItems.Remove(data))
                        ListView.SelectedItems.Add(data);
                    ListView.SelectedItem = data;
                    break;
            }
            ListView.UpdateSelectionMarks();
            if (ListView.IsSelected(data))
                AnimateSelectedItem(item);
        }

        protected virtual void AnimateSelectedItem(ListViewItem selectedListViewItem)
        {
            selectedListViewItem.Background = ListView.SelectionBackground;
        }
    }
}

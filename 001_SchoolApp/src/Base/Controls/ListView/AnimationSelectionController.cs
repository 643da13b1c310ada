/*
 * Adds a press effect to list selection. After the base selection animation, the selected item
 * shrinks to 95% and returns to full size, taking 150 ms each way.
 */
using Syncfusion.Maui.ListView;

namespace SchoolApp.Base.Controls.ListView
{
	public class AnimationSelectionController : SelectionController
	{
		public AnimationSelectionController(SfListView listView) : base(listView)
		{
		}

		protected override async void AnimateSelectedItem(ListViewItem selectedListViewItem)
		{
			base.AnimateSelectedItem(selectedListViewItem);

			await selectedListViewItem.ScaleTo(0.95, 150, Easing.SinInOut);
			await selectedListViewItem.ScaleTo(1, 150, Easing.SinInOut);
		}
	}
}

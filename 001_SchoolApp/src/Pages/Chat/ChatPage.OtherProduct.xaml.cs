/*
 * Both handlers ask the bound ChatViewModel to load more messages, passing the list view: one on
 * the list's auto load-more event, the other when the last record appears.
 */
using SchoolApp.Pages.Chat.ViewModels;
using Syncfusion.Maui.ListView;

namespace SchoolApp.Pages.Chat;

public partial class ChatPage
{
	private void OnAutoLoadMoreItemsLoading(object? sender, LoadMoreItemsEventArgs e)
	{
		if (BindingContext is ChatViewModel viewModel)
		{
			viewModel.LoadMessage(sender as SfListView);
		}
	}

	private void OnListViewItemAppearing(object? sender, ItemAppearingEventArgs args)
	{
		// Headers and other non-item rows are skipped.
		if (args.ItemType == ItemType.Item)
		{
			var items = args.Item as Message;
			int count = listView.View.Records.Count;
			// Loads only when the appearing message is the last record's data.
			if (items == listView.View.Records[count - 1].Data)
			{
				if (BindingContext is ChatViewModel viewModel)
				{
					viewModel.LoadMessage(sender as SfListView);
				}
			}
		}

	}
}

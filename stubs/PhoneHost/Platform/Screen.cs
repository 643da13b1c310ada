// Stand-in for the phone's renderer: turns the current page into lines of text and finds the element
// a command names (by its text, placeholder, image name or row number).
using System.Collections;
using System.Reflection;
using System.Text;

namespace PhoneHost.Platform;

public sealed class Screen
{
	public sealed record Item(string Text, Element Element, int Row = 0, object RowItem = null, Element List = null);

	readonly StringBuilder _text = new();
	public List<Item> Items { get; } = new();
	int _rows;

	public Screen(Page page)
	{
		_text.AppendLine("== " + (page.Title ?? page.GetType().Name) + " ==");
		foreach (var tool in page.ToolbarItems)
			Add("[" + tool.Text + "]", tool);
		Walk(page is ContentPage content ? content.Content : page, null);
	}

	public override string ToString() => _text.ToString();

	void Add(string line, Element element, string indent = "")
	{
		_text.AppendLine(indent + line);
		Items.Add(new Item(line, element));
	}

	/// <summary>Shows one element; a row's lines are gathered into <paramref name="row"/> instead.</summary>
	void Walk(Element element, List<string> row, Item rowItem = null)
	{
		if (element == null || element is VisualElement { IsVisible: false }) return;
		string line = element switch
		{
			Label label when string.IsNullOrWhiteSpace(LabelText(label)) => null,
			Label label => Tappable(label) ? "[" + LabelText(label) + "]" : LabelText(label),
			Button button => "[" + button.Text + "]",
			ImageButton image => "[" + (image.AutomationId ?? ImageName(image.Source)) + "]",
			// An image a finger taps for want of any text there (an icon, a photo button) shows by its image's name.
			Image image when TapTarget(image) is { } target && !Descendants(target).Any(e => e is Button || e is Label label && !string.IsNullOrWhiteSpace(LabelText(label))) => "[" + (image.AutomationId ?? ImageName(image.Source) ?? "image") + "]",
			Entry entry => Input(entry, entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text),
			InputView input => Input(input, input.Text),
			Picker picker => "<" + picker.Title + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < ((IPicker)picker).GetCount() ? ((IPicker)picker).GetItem(picker.SelectedIndex) : picker.SelectedItem) + ">",
			DatePicker date => "<date: " + date.Date?.ToString("d") + ">",
			TimePicker time => "<time: " + time.Time + ">",
			CheckBox check => (check.IsChecked ? "[x]" : "[ ]") + (check is Syncfusion.Maui.Buttons.ToggleButton { Text.Length: > 0 } box ? " " + box.Text : ""),
			Switch toggle => toggle.IsToggled ? "(on)" : "(off)",
			RadioButton radio => (radio.IsChecked ? "(*) " : "( ) ") + radio.Content,
			ActivityIndicator busy => busy.IsRunning ? "(busy)" : null,
			// The app's cookie web view also hands over the cookies it loads the address with.
			SchoolApp.Base.Controls.CookieWebView web => "{web: " + (web.Source as UrlWebViewSource)?.Url + " cookies: " + string.Join(", ", web.CookieList.Select(c => c.Name)) + "}",
			WebView web => "{web: " + (web.Source as UrlWebViewSource)?.Url + "}",
			CommunityToolkit.Maui.Views.MediaElement video => "{video: " + video.Source + " " + video.CurrentState + "}",
			TextCell cell => cell.Text + (string.IsNullOrEmpty(cell.Detail) ? "" : " / " + cell.Detail),
			_ => null,
		};
		if (!string.IsNullOrWhiteSpace(line))
		{
			if (row != null)
			{
				row.Add(line);
				Items.Add(new Item(line, element, rowItem.Row, rowItem.RowItem, rowItem.List));
			}
			else Add(line, element);
		}
		if (element is ItemsView or ListView)
		{
			ShowRows(element);
			return;
		}
		if (row == null && element is Syncfusion.Maui.ListView.ListViewItem { ItemType: Syncfusion.Maui.ListView.ItemType.Record } listItem)
		{
			// The list stand-in lays out its rows itself: each record row is numbered like a platform list's.
			ShowRow(listItem, listItem.DataItem, null, parts => Walk(listItem.Content, parts, new Item(null, null, _rows, listItem.DataItem, null)));
			return;
		}
		var children = element is ViewCell viewCell ? new[] { viewCell.View }
			: ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>();
		foreach (var child in children.ToList())
			Walk(child, row, rowItem);
	}

	int _inputs;

	/// <summary>An entry shows its number (for "type"), its placeholder and its text.</summary>
	string Input(InputView input, string text) => "<" + ++_inputs + ". " + input.Placeholder + ": " + text + ">";

	static string LabelText(Label label) =>
		label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

	static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

	/// <summary>The view a tap on this element reaches: it, or the nearest view around it with a tap gesture.</summary>
	static View TapTarget(Element element)
	{
		for (var e = element; e is View view; e = e.Parent)
			if (Tappable(view)) return view;
		return null;
	}

	/// <summary>An image's name: its file's, its address's last part or its glyph.</summary>
	static string ImageName(ImageSource source) => source switch
	{
		FileImageSource file => file.File,
		UriImageSource uri when uri.Uri != null => Path.GetFileName(uri.Uri.AbsolutePath),
		FontImageSource font => font.Glyph,
		_ => null,
	};

	/// <summary>A label a finger can tap: it, or a view around it on the page, has a tap gesture.</summary>
	static bool Tappable(Label label) => TapTarget(label) != null;

	/// <summary>Makes a view for each item of a list, the way the platform list would, and shows it as a row.</summary>
	void ShowRows(Element list)
	{
		var (source, template, grouped) = list switch
		{
			ItemsView itemsView => (itemsView.ItemsSource, itemsView.ItemTemplate, (itemsView as GroupableItemsView)?.IsGrouped == true),
			ListView view => (view.ItemsSource, view.ItemTemplate, view.IsGroupingEnabled),
			_ => (null, null, false),
		};
		var items = (source?.Cast<object>() ?? Enumerable.Empty<object>())
			.SelectMany(item => grouped && item is IEnumerable group and not string ? group.Cast<object>() : new[] { item }).ToList();
		if (items.Count == 0 && list is ItemsView { EmptyView: not null } empty)
		{
			if (empty.EmptyView is View emptyView) Walk(emptyView, null);
			else Add(empty.EmptyView.ToString(), list);
		}
		foreach (var item in items)
		{
			if (template == null)
			{
				ShowRow(list, item, list, parts => parts.Add(item?.ToString()));
				continue;
			}
			var view = (Element)(template is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : template).CreateContent();
			view.BindingContext = item;
			view.Parent = list;
			ShowRow(view, item, list, parts => Walk(view, parts, new Item(null, null, _rows, item, list)));
		}
	}

	/// <summary>One numbered line for a list row; <paramref name="view"/> is what a tap on the row reaches.</summary>
	void ShowRow(Element view, object item, Element list, Action<List<string>> show)
	{
		var number = ++_rows;
		var parts = new List<string>();
		show(parts);
		_text.AppendLine("  " + number + ". " + string.Join(" | ", parts));
		Items.Add(new Item(number.ToString(), view, number, item, list));
	}

	/// <summary>
	/// The element shown with this text: the exact text first, then one that contains it; a button (or the
	/// label on a button) wins over another control, and a control over a label of the same text (such as a
	/// list row's icon of the same glyph), unless <paramref name="nth"/> names the n-th of them in screen order.
	/// </summary>
	public Item Find(string text, Func<Item, bool> kind = null, int nth = 0)
	{
		var found = Items.Where(i => i.Text != null && (kind == null || kind(i))).ToList();
		string Bare(string s) => s.Trim('[', ']', '<', '>', ' ');
		var matches = found.Where(i => string.Equals(Bare(i.Text), text, StringComparison.OrdinalIgnoreCase)).ToList();
		if (matches.Count == 0) matches = found.Where(i => i.Text.Contains(text, StringComparison.OrdinalIgnoreCase)).ToList();
		return nth > 0 ? matches.ElementAtOrDefault(nth - 1) : matches.OrderBy(i => OnButton(i.Element) ? 0 : i.Element is Label ? 2 : 1).FirstOrDefault();
	}

	static bool OnButton(Element element)
	{
		for (var e = element; e is View; e = e.Parent)
			if (e is Button or ImageButton or Syncfusion.Maui.Core.ButtonBase) return true;
		return false;
	}

	/// <summary>Taps an element as a finger would: a button clicks, a check box toggles, otherwise the nearest tap gesture fires.</summary>
	public static bool Tap(Element element)
	{
		switch (element)
		{
			case Button button when button.IsEnabled: button.SendClicked(); return true;
			case ImageButton image when image.IsEnabled: ((IButtonController)image).SendClicked(); return true;
			case ToolbarItem tool: ((IMenuItemController)tool).Activate(); return true;
			case CheckBox check: check.IsChecked = !check.IsChecked; return true;
			case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return true;
			case RadioButton radio: radio.IsChecked = true; return true;
		}
		for (var e = element; e != null && e is not Page && e is not ItemsView && e is not ListView; e = e.Parent)
		{
			var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
			if (tap == null) continue;
			var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!;
			send.Invoke(tap, send.GetParameters().Select((p, i) => i == 0 ? e : null).ToArray());
			return true;
		}
		return false;
	}

	/// <summary>Picks a list row: a selectable list selects its item, a list view reports the tap, otherwise the row is tapped.</summary>
	public bool Pick(int number)
	{
		var row = Items.LastOrDefault(i => i.Row == number && i.Text == number.ToString());
		if (row == null) return false;
		switch (row.List)
		{
			case ListView listView:
				var index = listView.ItemsSource.Cast<object>().ToList().IndexOf(row.RowItem);
				listView.SelectedItem = row.RowItem;
				if (index >= 0) listView.NotifyRowTapped(index, row.Element as Cell);
				return true;
			case SelectableItemsView { SelectionMode: SelectionMode.Single } single:
				single.SelectedItem = row.RowItem;
				return true;
			case SelectableItemsView { SelectionMode: SelectionMode.Multiple } multiple:
				if (!multiple.SelectedItems.Remove(row.RowItem)) multiple.SelectedItems.Add(row.RowItem);
				return true;
		}
		return Tap(Descendants(row.Element).FirstOrDefault(e => e is View v && Tappable(v)) ?? row.Element);
	}

	/// <summary>A long press on a list row: the list reports it (ItemLongPress) as the platform list does.</summary>
	public bool LongPress(int number)
	{
		var row = Items.LastOrDefault(i => i.Row == number && i.Text == number.ToString());
		if (row?.Element is not Syncfusion.Maui.ListView.ListViewItem item) return false;
		for (var e = item.Parent; e != null; e = e.Parent)
			if (e is Syncfusion.Maui.ListView.SfListView list)
			{
				list.OnItemLongPress(item, Point.Zero);
				return true;
			}
		return false;
	}

	static IEnumerable<Element> Descendants(Element element) =>
		new[] { element }.Concat(((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(Descendants));
}

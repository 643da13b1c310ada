// Stand-in for the phone itself: starts a MAUI app on the phone's UI thread with the phone's
// Essentials, opens the app's window and works its current page as a finger would.
using System.Diagnostics;
using System.Reflection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace PhoneHost.Platform;

public sealed class Phone
{
	int _requests;
	DateTime _lastRequest = DateTime.UtcNow;
	readonly ActivityListener _http;

	Phone(string dataFolder, bool online)
	{
		Ui = new UiThread();
		Device = new Essentials(dataFolder, online);
		// Requests, blob storage operations and cache reads or writes in flight keep the phone from counting as settled.
		_http = new ActivityListener
		{
			ShouldListenTo = source => source.Name is "System.Net.Http" or "Akavache" || source.Name.StartsWith("Azure."),
			Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.PropagationData,
			ActivityStarted = _ => Interlocked.Increment(ref _requests),
			ActivityStopped = _ =>
			{
				_lastRequest = DateTime.UtcNow;
				Interlocked.Decrement(ref _requests);
			},
		};
		ActivitySource.AddActivityListener(_http);
	}

	public UiThread Ui { get; }
	public Essentials Device { get; }
	public MauiApp MauiApp { get; private set; }
	public Application App { get; private set; }
	public Window Window { get; private set; }

	/// <summary>Every page the window has shown, in order.</summary>
	public List<Page> Shown { get; } = new();

	static Phone()
	{
		// The blob storage client reports each of its operations (an upload with its retries) as an activity.
		AppContext.SetSwitch("Azure.Experimental.EnableActivitySource", true);
		// Mopups draws a popup over the page: while one comes or goes, only it appears or disappears.
		var harmony = new HarmonyLib.Harmony("PhoneHost.Popups");
		foreach (var name in new[] { "SendAppearing", "SendDisappearing" })
			harmony.Patch(HarmonyLib.AccessTools.Method(typeof(Page), name), prefix: new HarmonyLib.HarmonyMethod(typeof(Phone), nameof(OnlyPopup)));
	}

	static bool OnlyPopup(Page __instance) => Mopups.Services.MopupService.Moving is not { } popup || popup == __instance;

	/// <summary>Starts the app the way the platform does: MauiProgram, then the application, then its window.</summary>
	public static async Task<Phone> StartAsync(Func<MauiApp> createMauiApp, string dataFolder, bool online = true)
	{
		var phone = new Phone(dataFolder, online);
		OneSignalSDK.DotNet.OneSignal.Reset();
		await phone.Ui.Invoke(() =>
		{
			DispatcherProvider.SetCurrent(phone.Ui);
			phone.Device.Install(phone.Ui);
			Rendering.Install(phone.Ui);
			phone.Device.Ask = title => phone.Prompt(title, "E-mail", "OK", "Cancel", null);
			phone.MauiApp = createMauiApp();
			phone.App = (Application)phone.MauiApp.Services.GetRequiredService<IApplication>();
			var context = new MauiContext(new PhoneServices(phone.MauiApp.Services, phone));
			var window = ((IApplication)phone.App).CreateWindow(new ActivationState(context));
			phone.Window = (Window)window;
			phone.SubscribeDialogs(context);
			window.Created();
			window.Activated();
		});
		await phone.SettleAsync();
		return phone;
	}

	/// <summary>Waits until the UI thread has been idle and no request or cache work has been in flight for a moment.</summary>
	public async Task SettleAsync(int quietMilliseconds = 300, int maxMilliseconds = 20000)
	{
		var watch = Stopwatch.StartNew();
		while (watch.ElapsedMilliseconds < maxMilliseconds)
		{
			await Task.Delay(50);
			if (!Ui.Busy && Volatile.Read(ref _requests) <= 0 && (DateTime.UtcNow - Ui.LastWork).TotalMilliseconds >= quietMilliseconds
				&& (DateTime.UtcNow - _lastRequest).TotalMilliseconds >= quietMilliseconds
				// An answer is read after its request ends: a page still showing its loading indicator waits for it a while.
				&& (watch.ElapsedMilliseconds > 5000 || !await Ui.Invoke(() => CurrentPage is { } page && new Screen(page).ToString().Contains("(busy)"))))
				return;
		}
	}

	/// <summary>The page on top: the last modal page, else the window's page, down through navigation, tabs and flyout.</summary>
	public Page CurrentPage
	{
		get
		{
			var root = Window?.Page;
			var page = root?.Navigation.ModalStack.LastOrDefault() ?? root;
			while (true)
			{
				var inner = page switch
				{
					NavigationPage navigation => navigation.CurrentPage,
					TabbedPage tabs => tabs.CurrentPage,
					FlyoutPage flyout => flyout.Detail,
					Shell shell => shell.CurrentPage,
					_ => null,
				};
				if (inner == null || inner == page) return page;
				page = inner;
			}
		}
	}

	/// <summary>An open alert, action sheet or prompt: it covers the page until one of its buttons is tapped.</summary>
	sealed record Dialog(string Title, string Message, string[] Buttons, Action<string> Answer, bool Prompt)
	{
		public string Text { get; set; }

		public override string ToString() =>
			"-- " + Title + " --\n" + (string.IsNullOrEmpty(Message) ? "" : Message + "\n")
			+ (Prompt ? "<" + Text + ">\n" : "") + string.Join(" ", Buttons.Select(b => "[" + b + "]")) + "\n";
	}

	Dialog _dialog;

	/// <summary>The dialog on top: the phone's own, else the newest open alert or confirm of Acr.UserDialogs.</summary>
	Dialog TopDialog => _dialog ?? (Acr.UserDialogs.UserDialogs.Open.LastOrDefault(r => r.Kind is Acr.UserDialogs.UserDialogKind.Alert or Acr.UserDialogs.UserDialogKind.Confirm) is { } r
		? new Dialog(r.Title, r.Message, new[] { r.OkText, r.CancelText }.Where(b => b != null).ToArray(), b => r.Answer(b == r.OkText), false) : null);

	/// <summary>The window's alert manager subscribes when a platform window appears; here it takes the phone's dialogs.</summary>
	void SubscribeDialogs(IMauiContext context)
	{
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
		var manager = typeof(Window).GetProperty("AlertManager", all)!.GetValue(Window);
		var subscription = manager.GetType().GetMethod("TryCreateDelegateSubscription", all)!.Invoke(manager, new object[] { context });
		var field = manager.GetType().GetField("_subscription", all)!;
		field.SetValue(manager, subscription);
		// A page asks for its dialogs only once the platform shows it.
		var enabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", all)!;
		void Show(Element element)
		{
			if (element is not Page page) return;
			// A new window page drops the window's dialog subscription: the phone takes them again.
			field.SetValue(manager, subscription);
			enabled.SetValue(page, true);
			Shown.Add(page);
		}
		Window.DescendantAdded += (_, e) => Show(e.Element);
		foreach (var page in Window.Page is null ? [] : ((IElementController)Window.Page).Descendants().Prepend(Window.Page))
			Show(page);
	}

	Task<T> Open<T>(Func<TaskCompletionSource<T>, Dialog> dialog)
	{
		var result = new TaskCompletionSource<T>();
		_dialog = dialog(result);
		return result.Task;
	}

	void Answer(string button)
	{
		var dialog = TopDialog;
		_dialog = null;
		dialog.Answer(button);
	}

	internal Task<bool> Alert(Page page, AlertArguments a) =>
		Open<bool>(r => new Dialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray(), b => r.SetResult(b != null && b == a.Accept), false));

	internal Task<string> ActionSheet(Page page, ActionSheetArguments a) =>
		Open<string>(r => new Dialog(a.Title, null, (a.Buttons ?? []).Append(a.Destruction).Append(a.Cancel).Where(b => b != null).ToArray(), r.SetResult, false));

	internal Task<string> Prompt(Page page, PromptArguments a) => Prompt(a.Title, a.Message, a.Accept, a.Cancel, a.InitialValue);

	Task<string> Prompt(string title, string message, string accept, string cancel, string text) =>
		Open<string>(r =>
		{
			Dialog dialog = null;
			dialog = new Dialog(title, message, new[] { accept, cancel }, b => r.SetResult(b == accept ? dialog.Text : null), true) { Text = text };
			return dialog;
		});

	Task<T> OnScreen<T>(Func<Page, Screen, T> work) => Ui.Invoke(() =>
	{
		var page = CurrentPage;
		return work(page, page == null ? null : new Screen(page));
	});

	public Task<string> ShowAsync() => OnScreen((page, screen) => (screen?.ToString() ?? "(no page)\n") + TopDialog);

	public async Task<string> TapAsync(string text)
	{
		var result = await OnScreen((page, screen) =>
		{
			if (TopDialog is { } dialog)
			{
				var button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
				if (button == null) return "the dialog is open: tap one of its buttons";
				Answer(button);
				return null;
			}
			// "<text> #n" taps the n-th control shown with that text.
			var nth = System.Text.RegularExpressions.Regex.Match(text, @"^(.*\S)\s+#(\d+)$");
			return screen?.Find(nth.Success ? nth.Groups[1].Value : text, nth: nth.Success ? int.Parse(nth.Groups[2].Value) : 0) is { } item
				&& Screen.Tap(item.Element) ? null : "nothing to tap: " + text;
		});
		await SettleAsync();
		return result;
	}

	public async Task<string> TypeAsync(string entry, string text)
	{
		var result = await OnScreen((page, screen) =>
		{
			if (_dialog is { Prompt: true })
			{
				_dialog.Text = text;
				return null;
			}
			var inputs = screen?.Items.Where(i => i.Element is InputView).ToList() ?? new();
			var target = int.TryParse(entry, out var n) && n >= 1 && n <= inputs.Count ? inputs[n - 1]
				: inputs.FirstOrDefault(i => ((InputView)i.Element).AutomationId == entry || i.Element.StyleId == entry)
				?? screen?.Find(entry, i => i.Element is InputView);
			if (target == null) return "no entry: " + entry;
			((InputView)target.Element).Text = text;
			(target.Element as Entry)?.SendCompleted();
			return null;
		});
		await SettleAsync();
		return result;
	}

	public async Task<string> PickAsync(int row)
	{
		var result = await OnScreen((page, screen) => screen != null && screen.Pick(row) ? null : "no row " + row);
		await SettleAsync();
		return result;
	}

	/// <summary>A long press on a list row (a finger held on it).</summary>
	public async Task<string> HoldAsync(int row)
	{
		var result = await OnScreen((page, screen) => screen != null && screen.LongPress(row) ? null : "no row to hold: " + row);
		await SettleAsync();
		return result;
	}

	/// <summary>
	/// A finger drags the screen's first list to its top or its end: a scrolling list reports its new place
	/// (Scrolled), a list of items reaching its end asks for more (RemainingItemsThresholdReached).
	/// </summary>
	public async Task<string> ScrollAsync(string where)
	{
		if (where is not ("top" or "end")) return "scroll top|end";
		var result = await OnScreen((page, screen) =>
		{
			IEnumerable<Element> Shown(Element e) => e is VisualElement { IsVisible: false } ? []
				: ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().SelectMany(Shown).Prepend(e);
			var views = page == null ? [] : Shown(page).ToList();
			switch (views.FirstOrDefault(e => e is Syncfusion.Maui.ListView.SfListView or ItemsView))
			{
				case Syncfusion.Maui.ListView.SfListView rows when where == "end":
					if (rows.DataSource.DisplayItems.Count > 0) rows.ScrollTo(rows.DataSource.DisplayItems[^1], ScrollToPosition.End);
					return null;
				case Syncfusion.Maui.ListView.SfListView rows:
					((IScrollViewController)rows).SetScrolledPosition(0, 0);
					return null;
				case ItemsView items:
					var count = items.ItemsSource?.Cast<object>().Count() ?? 0;
					if (count > 0) items.ScrollTo(where == "top" ? 0 : count - 1, position: where == "top" ? ScrollToPosition.Start : ScrollToPosition.End);
					if (where == "end" && items.RemainingItemsThreshold >= 0) items.SendRemainingItemsThresholdReached();
					return null;
			}
			return "no list to scroll";
		});
		await SettleAsync();
		return result;
	}

	/// <summary>
	/// Sets a date picker's date or picks a picker's item (by its shown text), raising the control's own
	/// events; the picker is named by its shown text (its title, date or item) or its number among the screen's pickers.
	/// </summary>
	public async Task<string> SetAsync(string picker, string value)
	{
		var result = await OnScreen((page, screen) =>
		{
			var pickers = screen?.Items.Where(i => i.Element is Picker or DatePicker).ToList() ?? new();
			var target = (int.TryParse(picker, out var n) && n >= 1 && n <= pickers.Count ? pickers[n - 1] : null)
				?? screen?.Find(picker, i => i.Element is Picker or DatePicker);
			switch (target?.Element)
			{
				case DatePicker date:
					var culture = System.Globalization.CultureInfo.CurrentCulture;
					if (!DateTime.TryParseExact(value, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var day) && !DateTime.TryParse(value, culture, out day))
						return "not a date: " + value + " (yyyy-MM-dd)";
					date.Date = day;
					return null;
				case Picker choice:
					var items = Enumerable.Range(0, ((IPicker)choice).GetCount()).Select(((IPicker)choice).GetItem).ToList();
					var index = items.FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase));
					if (index < 0) index = items.FindIndex(i => i?.Contains(value, StringComparison.OrdinalIgnoreCase) == true);
					if (index < 0) return "no item " + value + " in: " + string.Join(", ", items);
					choice.SelectedIndex = index;
					return null;
			}
			return "no picker: " + picker;
		});
		await SettleAsync();
		return result;
	}

	/// <summary>The camera: shows the picture in an image file to the barcode reader of the current page.</summary>
	public async Task<string> ScanAsync(string imageFile)
	{
		var result = await OnScreen((page, screen) =>
		{
			var camera = page == null ? null : ((IElementController)page).Descendants().OfType<ZXing.Net.Maui.Controls.CameraBarcodeReaderView>().FirstOrDefault();
			if (camera == null) return "no camera on this page";
			using var picture = SkiaSharp.SKBitmap.Decode(imageFile);
			using var frame = picture?.Copy(SkiaSharp.SKColorType.Bgra8888);
			if (frame == null) return "not an image: " + imageFile;
			return camera.ProcessFrame(frame.Bytes, frame.Width, frame.Height, ZXing.RGBLuminanceSource.BitmapFormat.BGRA32).Length > 0 ? null : "no code in " + imageFile;
		});
		await SettleAsync();
		return result;
	}

	/// <summary>The back key: closes a modal page, else lets the page handle it, else leaves the page.</summary>
	public async Task<string> BackAsync()
	{
		var result = await Ui.Invoke(async () =>
		{
			if (TopDialog is { } dialog)
			{
				Answer(dialog.Prompt ? null : dialog.Buttons.Last());
				return null;
			}
			var root = Window?.Page;
			if (root == null) return "(no page)";
			if (root.Navigation.ModalStack.Count > 0)
			{
				var top = root.Navigation.ModalStack[^1];
				if (top.SendBackButtonPressed()) return null;
				// A popup leaves through its popup service, which keeps its own stack.
				if (top is Mopups.Pages.PopupPage popup) await Mopups.Services.MopupService.Instance.RemovePageAsync(popup);
				else await root.Navigation.PopModalAsync();
				return null;
			}
			var page = CurrentPage;
			if (page != root && page.SendBackButtonPressed()) return null;
			if (page.Navigation.NavigationStack.Count > 1)
			{
				await page.Navigation.PopAsync();
				return null;
			}
			return "nothing to go back to";
		});
		await SettleAsync();
		return result;
	}

	/// <summary>
	/// A push notification arrives while the app is open, as OneSignal brings it: the JSON object's
	/// "title" and "body" are its heading and text, its other fields the notification's additional data
	/// (the app reads its type from "notificationmessagetypeid").
	/// </summary>
	public async Task<string> PushAsync(string json)
	{
		var result = await Ui.Invoke(() =>
		{
			System.Text.Json.JsonElement root;
			try { root = System.Text.Json.JsonDocument.Parse(json).RootElement; }
			catch (System.Text.Json.JsonException e) { return "push <json>: " + e.Message; }
			if (root.ValueKind != System.Text.Json.JsonValueKind.Object) return "push {\"title\": ..., \"body\": ..., \"notificationmessagetypeid\": ..., data...}";
			string Text(string name) => root.TryGetProperty(name, out var value) ? value.ToString() : null;
			var data = root.EnumerateObject().Where(p => p.Name is not ("title" or "body")).ToDictionary(p => p.Name, p => (object)p.Value.ToString());
			OneSignalSDK.DotNet.OneSignal.Deliver(Text("title"), Text("body"), data);
			return null;
		});
		await SettleAsync();
		return result;
	}

	/// <summary>The user taps the newest notification in the phone's tray (one the app left to the system).</summary>
	public async Task<string> OpenPushAsync()
	{
		var result = await Ui.Invoke(() =>
		{
			var notification = OneSignalSDK.DotNet.OneSignal.Tray.LastOrDefault();
			if (notification == null) return "no notification in the tray";
			OneSignalSDK.DotNet.OneSignal.Open(notification);
			return null;
		});
		await SettleAsync();
		return result;
	}

	/// <summary>Runs one command line (show, tap, type, pick, hold, scroll, set, back, net on|off, push, scan) and returns what the phone shows then.</summary>
	public async Task<string> DoAsync(string line)
	{
		var words = Words(line);
		var rest = words.Skip(1).ToArray();
		string Arg(int i) => i < rest.Length ? rest[i] : "";
		var error = words.FirstOrDefault()?.ToLowerInvariant() switch
		{
			null or "" or "show" => null,
			"tap" => await TapAsync(string.Join(" ", rest)),
			"type" => await TypeAsync(Arg(0), string.Join(" ", rest.Skip(1))),
			"pick" => int.TryParse(Arg(0), out var row) ? await PickAsync(row) : "pick <row number>",
			"back" => await BackAsync(),
			"net" => SetNetwork(Arg(0)),
			"scan" => await ScanAsync(string.Join(" ", rest)),
			"hold" => int.TryParse(Arg(0), out var held) ? await HoldAsync(held) : "hold <row number>",
			"scroll" => await ScrollAsync(Arg(0)),
			"set" => await SetAsync(Arg(0), string.Join(" ", rest.Skip(1))),
			"push" => Arg(0) == "open" ? await OpenPushAsync() : await PushAsync(line.TrimStart()[4..]),
			_ => "commands: show, tap <text>[ #n], type <entry> <text>, pick <row>, hold <row>, scroll top|end, set <picker> <date|item>, back, net on|off, push <json>|open, scan <image file>, quit",
		};
		return (error == null ? "" : "! " + error + "\n") + await ShowAsync();
	}

	string SetNetwork(string state)
	{
		Ui.Invoke(() => Device.Online = state != "off").Wait();
		return "network " + (Device.Online ? "on" : "off");
	}

	/// <summary>Splits a command line into words; "quoted words" stay one.</summary>
	static List<string> Words(string line) =>
		System.Text.RegularExpressions.Regex.Matches(line ?? "", "\"([^\"]*)\"|(\\S+)")
			.Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
}

/// <summary>The app's services, plus the phone's own answers to MAUI's alert, action sheet and prompt requests.</summary>
sealed class PhoneServices(IServiceProvider services, Phone phone) : IKeyedServiceProvider
{
	public object GetService(Type serviceType) => services.GetService(serviceType);

	public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
	{
		"Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>(phone.Alert),
		"Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string>>(phone.ActionSheet),
		"Microsoft.Maui.Controls.DisplayPrompt" => new Func<Page, PromptArguments, Task<string>>(phone.Prompt),
		_ => (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
	};

	public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
		GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException("No service " + serviceType + " for " + serviceKey);
}

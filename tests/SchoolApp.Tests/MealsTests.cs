/*
 * End-to-end tests that drive a signed-in app session through meal orders, the menu poster, school
 * services and pupil payments, then compare the screen with the server's own answers. Each test
 * signs in a phone and moves by tapping texts and picking numbered rows. Model<T> reads view
 * models off the visual tree. AskAsync opens a separate HTTP session for every query, so server
 * checks do not depend on the phone's session. Any date the app shows goes through Day before it
 * is used in a query.
 */
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using PhoneHost.Platform;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.Meals;
using SchoolApp.Pages.Menu;
using SchoolApp.Pages.PupilPayment;
using SchoolApp.Pages.SchoolServices;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels.Meals;
using SchoolApp.ViewModels.PupilPayment;
using SchoolApp.ViewModels.PupilPayment2;
using SchoolApp.ViewModels.SchoolServices;

namespace SchoolApp.Tests;

/// <summary>
/// Meals, school services and payments. The server moves its seeded orders, services and payments
/// to the current week, so the tests read the dates the app shows and ask the server about those.
/// </summary>
public class MealsTests
{
	/// <summary>
	/// Seeded logins. AskAsync derives each password from the part before @ followed by 123, which
	/// matches the literal passwords passed to SignInAsync.
	/// </summary>
	const string Parent = "parent@school.example", Teacher = "teacher@school.example";

	[Fact]
	public async Task Teacher_sees_a_pupils_meal_orders_for_the_week_and_their_statistics()
	{
		var phone = await Phones.SignInAsync(Teacher, "teacher123");
		Assert.Null(await phone.TapAsync("Харчування"));
		// No class is given, so ChooseAsync picks the pupil row straight from the filter list.
		await ChooseAsync<MenuPupilOverviewViewModel>(phone, null, "Maksym Tkachenko");

		var week = await Model<MenuPupilOverviewViewModel>(phone);
		// Only the dishes marked selected in the server's menu for the page's date count as
		// orders.
		var ordered = (await MenuAsync(Teacher, 1, week.SelectedDate)).MenuPupilModels.Where(x => x.IsSelected).ToList();
		Assert.NotEmpty(ordered);
		// The distinct order dates must equal the page's day rows in the same order. A day shown
		// without an order fails the check, and so does an ordered day that is missing.
		Assert.Equal(ordered.Select(x => x.Date).Distinct(), week.Items.Select(x => x.Date));
		var screen = await phone.ShowAsync();
		Assert.All(ordered, x => Assert.Contains(x.Name, screen));

		// Tapping this glyph must open the statistics popup, as the heading check below asserts.
		Assert.Null(await phone.TapAsync("\uF080"));
		var statistics = await AskAsync<MenuPupilStatisticsModel>(Teacher, HttpMethod.Get, "api/Meal/GetMenuStatistics?pupilID=1");
		screen = await phone.ShowAsync();
		Assert.StartsWith("== MenuStatisticsPopupPage", screen);
		// Every group amount of every month must appear somewhere in the popup text.
		Assert.All(statistics.Months.SelectMany(x => x.Groups), x => Assert.Contains(x.Amount, screen));
	}

	[Fact]
	public async Task Teacher_orders_and_cancels_a_meal_for_a_pupil()
	{
		var phone = await OpenMenuEditAsync();
		var edit = await Model<MenuPupilEditViewModel>(phone);
		var day = edit.SelectedDate;
		// The dish is not ordered yet and can still be edited, so the first save turns it into an
		// order and the second undoes it. First throws if the week has no such dish.
		var dish = edit.DayItems.First(x => !x.IsSelected && x.IsEditable);

		// MenuTextString is the row's text on screen, so tapping it toggles that dish.
		Assert.Null(await phone.TapAsync(dish.MenuTextString));
		Assert.Null(await phone.TapAsync("Save"));
		// The saved state is read back from the server for the same date, not from the view model.
		Assert.Contains((await MenuAsync(Teacher, 1, day)).MenuPupilModels, x => x.Date == day.Date && x.Name == dish.Name && x.IsSelected);

		Assert.Null(await phone.TapAsync(dish.MenuTextString));
		Assert.Null(await phone.TapAsync("Save"));
		Assert.Contains((await MenuAsync(Teacher, 1, day)).MenuPupilModels, x => x.Date == day.Date && x.Name == dish.Name && !x.IsSelected);
	}

	[Fact]
	public async Task Teacher_opens_the_meal_catalogue_from_the_order_page()
	{
		var phone = await OpenMenuEditAsync();
		Assert.Null(await phone.TapAsync("\uf02d"));

		var catalog = await AskAsync<MealCatalogData>(Teacher, HttpMethod.Get, "api/Meal/GetMealCatalog");
		var screen = await phone.ShowAsync();
		Assert.StartsWith("== MealCatalogPage", screen);
		// One row is checked in full to pin the line format: name, weight and energy, then
		// ingredients, joined by " | ".
		Assert.Contains("Borscht | 250Gr, 120Kcal | beetroot, cabbage, potato", screen);
		Assert.All(catalog.Meals, x => Assert.Contains(x.Name, screen));
	}

	[Fact]
	public async Task Parent_sees_how_many_meals_a_class_ordered_in_the_week_and_on_a_day()
	{
		var phone = await Phones.SignInAsync(Parent, "parent123");
		Assert.Null(await phone.TapAsync("Харчування"));
		await ChooseAsync<MenuPupilOverviewViewModel>(phone, "5-A", "Entire class");

		var week = await Model<MenuPupilOverviewViewModel>(phone);
		var answer = await AskAsync<List<MenuPupilOverviewModel>>(Parent, HttpMethod.Post, $"api/Meal/GetMenuPupilOverview?classId=1&date={Day(week.SelectedDate)}&getLimit=false");
		// Flattens the page into (date, dish, count) triples. A null Count becomes 0.
		var shown = week.Items.SelectMany(x => x.MenuGroupList.SelectMany(g => g.SelectedItems).Select(m => (x.Date, m.Name, m.Count ?? 0)));
		// Both sides are sorted, so only their contents are compared. Server rows with a zero
		// count are dropped, because the page lists only selected items.
		Assert.Equal(answer.Where(x => x.Count > 0).Select(x => (x.Date, x.Name, x.Count)).OrderBy(x => x), shown.OrderBy(x => x));
		Assert.Contains("[1] | [Borscht]", await phone.ShowAsync());

		// A tap on a day opens the class's choices of that day, with the pupils who made each.
		var date = week.Items[0].Date;
		// The day request below uses the first day row's date, so list row 1 is expected to be
		// that day.
		Assert.Null(await phone.PickAsync(1));
		Assert.IsType<MenuClassDayOverviewPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		var day = await AskAsync<MenuClassOverviewModel>(Parent, HttpMethod.Get, $"api/Menu/GetMenuClassOverviewByDay?classId=1&date={Day(date)}");
		var screen = await phone.ShowAsync();
		Assert.NotEmpty(day.Groups);
		// Each group type's line is its name followed by the pupils who chose it, all joined by "
		// | ".
		Assert.All(day.Groups.SelectMany(x => x.Types), x => Assert.Contains(x.GroupTypeName + " | " + string.Join(" | ", x.PupilFullNames), screen));

		// The class chosen is kept: the page opened again shows 8-B.
		Assert.Null(await phone.BackAsync());
		// Switches to a second class so the later visit can show whether the choice was kept.
		await ChooseAsync<MenuPupilOverviewViewModel>(phone, "8-B", "Entire class");
		Assert.Null(await phone.BackAsync());
		Assert.Null(await phone.TapAsync("Харчування"));
		// The reopened tile must head its filter with 8-B rather than the 5-A chosen earlier.
		Assert.Contains("Menu review\n[8-B]\n", await phone.ShowAsync());
	}

	[Fact]
	public async Task Parent_sees_the_menu_poster_and_its_QR_code()
	{
		var phone = await Phones.SignInAsync(Parent, "parent123");
		Assert.Null(await phone.TapAsync("Афіша меню"));
		await ChooseAsync<MenuPosterPupilOverviewViewModel>(phone, null, "Maksym Tkachenko");

		var poster = await Model<MenuPosterPupilOverviewViewModel>(phone);
		var answer = await AskAsync<MenuPosterPupilModel>(Parent, HttpMethod.Get, $"api/Meal/GetMenuPosterPupil?pupilId=1&date={Day(poster.SelectedDate)}");
		// The server's poster days, compared by date only, must match the page's day rows in
		// order.
		Assert.Equal(answer.MenuPupilModels.Select(x => x.Day.Date), poster.Items.Select(x => x.Date));
		Assert.Contains("12:30 120 UAH | Porridge with milk | 25 UAH | Borscht | 35 UAH", await phone.ShowAsync());

		Assert.Null(await phone.TapAsync("\uF029"));
		// The whole screen text is compared, so any extra control on the popup fails the test.
		Assert.Equal("== QRCodePopupPage ==\nPU-0001\n[OK]\n", await phone.ShowAsync());
	}

	[Fact]
	public async Task Parent_orders_a_school_service_for_a_child()
	{
		var phone = await Phones.SignInAsync(Parent, "parent123");
		// The unviewed-services count before the page is opened. It is checked again after the
		// save.
		Assert.Equal(1, (await GeneralInfoAsync()).NumberOfNotViewedSchoolServices);
		Assert.Null(await phone.TapAsync("Шкільні послуги"));
		await ChooseAsync<SchoolServiceListViewModel>(phone, null, "Maksym Tkachenko");

		Assert.Null(await phone.TapAsync("Open"));
		Assert.IsType<SchoolServicePage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Assert.Null(await phone.TapAsync("Until 18:00"));
		Assert.Null(await phone.TapAsync("Save"));

		var services = await AskAsync<SchoolServiceData>(Parent, HttpMethod.Get, "api/SchoolService/GetSchoolServicesList?pupilID=1");
		// Exactly one option of service 1 is selected on the server, the one tapped.
		Assert.Equal(new[] { "Until 18:00" }, services.SchoolServices.Single(x => x.ID == 1).Options.Where(x => x.IsSelected).Select(x => x.Name));
		Assert.Equal(0, (await GeneralInfoAsync()).NumberOfNotViewedSchoolServices);

		// A service of several choices keeps every ticked one.
		Assert.Null(await phone.BackAsync());
		Assert.Null(await phone.TapAsync("Open #2"));
		Assert.Null(await phone.TapAsync("Wednesday"));
		Assert.Null(await phone.TapAsync("Friday"));
		// Both boxes must show as ticked, Wednesday before Friday, before the save.
		Assert.Matches(@"\[x\] Wednesday .*\n\[x\] Friday ", await phone.ShowAsync());
		Assert.Null(await phone.TapAsync("Save"));
		services = await AskAsync<SchoolServiceData>(Parent, HttpMethod.Get, "api/SchoolService/GetSchoolServicesList?pupilID=1");
		Assert.Equal(new[] { "Wednesday", "Friday" }, services.SchoolServices.Single(x => x.ID == 2).Options.Where(x => x.IsSelected).Select(x => x.Name));
	}

	[Fact]
	public async Task School_services_split_into_running_and_ended_and_the_server_takes_only_valid_orders()
	{
		var phone = await Phones.SignInAsync(Parent, "parent123");
		Assert.Null(await phone.TapAsync("Шкільні послуги"));
		await ChooseAsync<SchoolServiceListViewModel>(phone, null, "Maksym Tkachenko");
		var list = await Model<SchoolServiceListViewModel>(phone);
		// Only running services are listed at first.
		Assert.Equal(new[] { "After-school group", "Swimming pool" }, list.Items.Select(x => x.Name));
		Assert.Null(await phone.TapAsync("Archive"));
		// The same view model instance is read after Archive, so its Items now hold only ended
		// services.
		Assert.Equal(new[] { "Summer camp" }, list.Items.Select(x => x.Name));

		// One option of a single-choice service, a service still running, a service of the pupil's class.
		Assert.False(await SaveServiceAsync(1, 1, 1, 2));
		// Service 3, which appears only in the archive, takes no order.
		Assert.False(await SaveServiceAsync(1, 3, 6));
		// Pupil 2 cannot order service 1.
		Assert.False(await SaveServiceAsync(2, 1, 1));
		// A valid combination is accepted, which shows the refusals above come from the checked
		// rules and not from the request itself.
		Assert.True(await SaveServiceAsync(2, 2, 3, 5));
	}

	[Fact]
	public async Task Parent_comments_a_payment_of_the_schedule_and_opens_its_pay_link()
	{
		var phone = await Phones.SignInAsync(Parent, "parent123");
		Assert.Null(await phone.TapAsync("Гаманець"));
		await ChooseAsync<PupilPaymentViewModel>(phone, null, "Maksym Tkachenko");
		var schedule = await Model<PupilPaymentViewModel>(phone);
		Assert.Equal(new[] { "Museum trip", "Meals, December" }, schedule.Items.Select(x => x.Name));
		// The regex accepts either decimal mark, so the check holds whichever separator the
		// culture gives.
		Assert.Matches("^-730[.,]0 UAH$", schedule.CalculatedTotal);

		// The open row shows a "Comment" caption and a "Comment" button: the button is tapped.
		Assert.Null(await phone.TapAsync("Museum trip"));
		Assert.Null(await phone.TapAsync("Comment"));
		Assert.Null(await phone.TypeAsync("1", "Paid in cash to the class teacher"));
		Assert.Null(await phone.TapAsync("Save"));
		// The comment is read back on payment ID 2, the row opened above.
		var payments = await AskAsync<PupilPaymentData>(Parent, HttpMethod.Post, "api/PupilPayment/GetPupilPaymentList?pupilID=1");
		Assert.Equal("Paid in cash to the class teacher", payments.PupilPayments.Single(x => x.ID == 2).Comment);
		Assert.Contains("Paid in cash to the class teacher", await phone.ShowAsync());

		await TapAsync<Button>(phone, x => x.Text == "Payments");
		// The opened address is a token sign-in whose URL-encoded returnUrl decodes to
		// /Payment?id=2&type=1.
		Assert.Matches("/Account/LoginWithToken\\?token=[0-9a-f]+&returnUrl=%2fPayment%3fid%3d2%26type%3d1$", phone.Device.Opened.Last());

		// "Show only paid": the header's check box (shown as "[ ] Show only paid") adds the paid payments to the list.
		Assert.Null(await phone.TapAsync("[ ]"));
		// The flag is read on the same view model, so the tap must have set it. The paid November
		// payment then appears first.
		Assert.True(schedule.ShowAllPayments);
		Assert.Equal(new[] { "Meals, November", "Museum trip", "Meals, December" }, schedule.Items.Select(x => x.Name));
		Assert.Contains("Meals, November", await phone.ShowAsync());
	}

	[Fact]
	public async Task Parent_comments_a_charge_of_a_balance_and_opens_its_pay_link()
	{
		var phone = await Phones.SignInAsync(Parent, "parent123");
		Assert.Null(await phone.TapAsync("Платежі"));
		await ChooseAsync<PupilPaymentBalanceListViewModel>(phone, null, "Maksym Tkachenko");
		var balances = await Model<PupilPaymentBalanceListViewModel>(phone);
		Assert.Equal(new[] { "Meals", "School trips" }, balances.Items.Select(x => x.Name));
		// Balances arrive as formatted text: a zero balance as "0 UAH", a debt with a "Debt:"
		// prefix.
		Assert.Equal(new[] { "0 UAH", "Debt: 250 UAH" }, balances.Items.Select(x => x.CurrentDateBalance));

		// The server check below reads the first balance, and the pay link targets balance ID 1.
		Assert.Null(await phone.PickAsync(1));
		Assert.IsType<PupilPaymentBalancePage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Assert.Null(await phone.TapAsync("Comment"));
		Assert.Null(await phone.TypeAsync("1", "Two days missed"));
		Assert.Null(await phone.TapAsync("Save"));
		var payments = await AskAsync<PupilPayment2Data>(Parent, HttpMethod.Post, "api/PupilPayment2/GetPupilPaymentList?pupilID=1");
		// The balance's payment list is filtered to outcome entries before charge 1 is looked up,
		// since only these are read for a Comment.
		Assert.Equal("Two days missed", payments.PupilPaymentBalanceList[0].PupilPayments.OfType<PupilPaymentOutcomeInfo>().Single(x => x.ID == 1).Comment);
		Assert.Contains("Two days missed", await phone.ShowAsync());

		await TapAsync<Button>(phone, x => x.Text == "Payments");
		// Decoded, the returnUrl ends in /Payment2?paymentBalanceID=1&pupilID=1.
		Assert.EndsWith("returnUrl=%2fPayment2%3fpaymentBalanceID%3d1%26pupilID%3d1", phone.Device.Opened.Last());
	}

	[Fact]
	public async Task Pupil_marks_a_balance_and_the_payment_schedule_reviewed()
	{
		const string Pupil = "pupil@school.example";
		// Asks the server, as the pupil, how many payments are still unviewed.
		async Task<int> NotViewed() => (await AskAsync<UserGeneralInfoModel>(Pupil, HttpMethod.Post, "api/General/GetUserGeneralInfo?fetchDayLimits=false")).NumberOfNotViewedPupilPayments;

		// v2, the payments tile: opening a balance marks its charges reviewed.
		var phone = await Phones.SignInAsync(Pupil, "pupil123");
		Assert.Equal(1, await NotViewed());
		Assert.Null(await phone.TapAsync("Платежі"));
		// Opening a balance is the step that must bring the count to zero.
		Assert.Null(await phone.PickAsync(1));
		Assert.IsType<PupilPaymentBalancePage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Assert.Equal(0, await NotViewed());

		// v1, the wallet tab (on a fresh server): the schedule marks all the pupil's payments reviewed.
		phone = await Phones.SignInAsync(Pupil, "pupil123");
		Assert.Equal(1, await NotViewed());
		Assert.Null(await phone.TapAsync("Гаманець"));
		// Waiting for a schedule row ensures the page has loaded before the count is read.
		Assert.Contains("Meals, December", await phone.ShowAsync());
		Assert.Equal(0, await NotViewed());
	}

	[Fact]
	public async Task Meal_orders_before_the_first_editable_day_stay_as_they_are()
	{
		var phone = await OpenMenuEditAsync();
		var edit = await Model<MenuPupilEditViewModel>(phone);
		Assert.Contains(edit.DayItems, x => x.IsEditable);
		// Runs the command on the UI thread. SettleAsync then waits for the reload before DayItems
		// is read.
		await phone.Ui.Invoke(() => edit.PreviousDayCommand.Execute(null));
		await phone.SettleAsync();
		Assert.NotEmpty(edit.DayItems);
		Assert.All(edit.DayItems, x => Assert.False(x.IsEditable));

		// The server refuses a change on such a day, and a dish that is not on the day's menu.
		var past = (await MenuAsync(Teacher, 1, edit.SelectedDate)).MenuPupilModels.First(x => x.Date == edit.SelectedDate.Date && !x.IsSelected);
		Assert.False(await SaveMenuAsync(edit.SelectedDate, past));
		// Fourteen days after the page date, where the first Tuesday row supplies a real dish.
		var later = await MenuAsync(Teacher, 1, edit.SelectedDate.AddDays(14));
		var next = later.MenuPupilModels.First(x => x.Date.DayOfWeek == DayOfWeek.Tuesday);
		// Group, type and time IDs of 1 with no name stand in for a dish that is not on the day's
		// menu.
		Assert.False(await SaveMenuAsync(next.Date, new MenuPupilEditModel { Date = next.Date, MenuGroupID = 1, MenuGroupTypeID = 1, MenuGroupTimeID = 1 }));
		// The same day with its real dish succeeds, so the refusal above comes from the dish and
		// not the date.
		Assert.True(await SaveMenuAsync(next.Date, next));
	}

	#region Helpers

	/// <summary>The teacher's meal order page for Maksym, opened from the week's menu.</summary>
	static async Task<Phone> OpenMenuEditAsync()
	{
		var phone = await Phones.SignInAsync(Teacher, "teacher123");
		Assert.Null(await phone.TapAsync("Харчування"));
		await ChooseAsync<MenuPupilOverviewViewModel>(phone, null, "Maksym Tkachenko");
		// Tapping this glyph must open the edit page, as the type check asserts.
		Assert.Null(await phone.TapAsync("\uF303"));
		Assert.IsType<MenuPupilEditPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		return phone;
	}

	/// <summary>Opens the screen's pupil filter and picks a row (of the class chosen first, when one is named).</summary>
	static async Task ChooseAsync<T>(Phone phone, string className, string row) where T : BasePupilPageModel
	{
		// Waits for loading to finish, so the filter model is in place before it is read.
		await phone.SettleAsync();
		// The cast requires a group filter. Any other FilterModel throws InvalidCastException.
		var picker = (GroupFilterPickerModel)(await Model<T>(phone)).FilterModel;
		// Returns early when the caption already shows the target: the class if one is named,
		// otherwise the row. For example, with "5-A" and "Entire class", the method returns as
		// soon as 5-A is shown, without checking the row.
		if (picker.SelectedText == (className == null ? row : className))
		{
			return;
		}
		// Tapping the current caption opens the picker.
		Assert.Null(await phone.TapAsync(picker.SelectedText));
		// The class list is opened only when a class is named and it differs from the current
		// group.
		if (className != null && picker.SelectedGroup.GroupName != className)
		{
			Assert.Null(await phone.TapAsync(picker.SelectedGroup.GroupName));
			await PickAsync(phone, className);
		}
		await PickAsync(phone, row);
	}

	static async Task PickAsync(Phone phone, string text)
	{
		// Finds the first numbered line that contains the text anywhere after its number; "3.
		// Maksym Tkachenko" matches "Maksym Tkachenko". First throws if no line matches.
		var line = (await phone.ShowAsync()).Split('\n').First(x => Regex.IsMatch(x, @"^\s*\d+\. .*" + Regex.Escape(text)));
		// The part before the first dot is the row index; "  3. Maksym" gives 3.
		Assert.Null(await phone.PickAsync(int.Parse(line.Trim().Split('.')[0])));
	}

	/// <summary>Taps the first shown control of the kind that fits (where its text is not on screen, or a label with the same text stands before it).</summary>
	static async Task TapAsync<T>(Phone phone, Func<T, bool> fits) where T : View
	{
		// Elements walks depth-first from the page, so "first" is the first visible match in that
		// order. The tap runs on the UI thread and must report success.
		Assert.True(await phone.Ui.Invoke(() => Screen.Tap(Elements(phone.CurrentPage).OfType<T>().First(x => x.IsVisible && fits(x)))));
		await phone.SettleAsync();
	}

	/// <summary>The view model behind the current screen (or one of its views).</summary>
	static async Task<T> Model<T>(Phone phone)
	{
		// The first binding context of type T, the page's own before its children's, or null when
		// none fits.
		var model = await phone.Ui.Invoke(() => Elements(phone.CurrentPage).Select(x => x.BindingContext).OfType<T>().FirstOrDefault());
		// The failure message includes the screen text, to show where the phone ended up.
		Assert.True(model != null, typeof(T).Name + " not on screen:\n" + await phone.ShowAsync());
		return model;
	}

	/// <summary>
	/// Pre-order walk: the element itself, then each visual child's subtree. Children that are not
	/// Elements are skipped.
	/// </summary>
	static IEnumerable<Element> Elements(Element element) =>
		new[] { element }.Concat(((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(Elements));

	/// <summary>
	/// Month, day, then four-digit year, zero-padded and slash-separated, whatever the machine's
	/// culture.
	/// </summary>
	static string Day(DateTime date) => date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

	/// <summary>
	/// Posts with no body; the pupil and the date travel in the query.
	/// </summary>
	static Task<MenuPupilSelectedModel> MenuAsync(string user, int pupilID, DateTime date) =>
		AskAsync<MenuPupilSelectedModel>(user, HttpMethod.Post, $"api/Meal/GetMenuPupilForEdit?pupilId={pupilID}&date={Day(date)}&getLimit=false");

	/// <summary>
	/// Saves one dish with amount 1 for pupil 1 as the teacher. DateString is the given date, while
	/// the model carries the dish's own date.
	/// </summary>
	static Task<bool> SaveMenuAsync(DateTime date, MenuPupilEditModel dish) =>
		AskAsync<bool>(Teacher, HttpMethod.Post, "api/Meal/SaveMenuPupilEdit", new MenuPupilEditSaveModel
		{
			PupilId = 1,
			DateString = Day(date),
			Models = new() { new MenuEditModel { Date = dish.Date, MenuGroupID = dish.MenuGroupID, MenuGroupTypeID = dish.MenuGroupTypeID, MenuGroupTimeID = dish.MenuGroupTimeID, Name = dish.Name, Amount = 1 } },
		});

	/// <summary>
	/// Option IDs are listed inline and sent as a list.
	/// </summary>
	static Task<bool> SaveServiceAsync(int pupilID, int serviceID, params int[] options) =>
		AskAsync<bool>(Parent, HttpMethod.Post, "api/SchoolService/SaveOrderOptions", new SchoolServiceSaveOrderOptionsModel { PupilID = pupilID, SchoolServiceID = serviceID, SchoolServiceOptionIDs = options.ToList() });

	static Task<UserGeneralInfoModel> GeneralInfoAsync() =>
		AskAsync<UserGeneralInfoModel>(Parent, HttpMethod.Post, "api/General/GetUserGeneralInfo?fetchDayLimits=false");

	/// <summary>What the server stand-in answers a seeded user (password: the name before @ and 123), signed in apart from the phone.</summary>
	static async Task<T> AskAsync<T>(string user, HttpMethod method, string path, object body = null)
	{
		// A new client and cookie container on each call, so one user's sign-in cookie is not
		// shared with the next query.
		using var http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Server.Url) };
		StringContent Json(object value) => new(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");
		var login = new UserLoginModel { Identifier = user, Token = user.Split('@')[0] + "123" };
		(await http.PostAsync("api/Security/SignIn", Json(new UserSignInModel { LoginModel = login }))).EnsureSuccessStatusCode();
		// A null body sends no content at all, rather than a JSON null.
		var answer = await http.SendAsync(new HttpRequestMessage(method, path) { Content = body == null ? null : Json(body) });
		// Throws on any non-success status, so a refused request fails the test instead of being
		// deserialised.
		answer.EnsureSuccessStatusCode();
		// The body is parsed with Newtonsoft; for bool answers it is a JSON true or false.
		return JsonConvert.DeserializeObject<T>(await answer.Content.ReadAsStringAsync());
	}

	#endregion
}

/*
 * Drives the app end to end through a phone object for calendar, polls, staff tasks, libraries and
 * loyalty points, one signed-in account per test. Each test opens a home tile with Open, which
 * taps it and polls the screen text through Until until an expected line shows. It then taps,
 * picks and types, and asserts on the text ShowAsync renders. Server state is checked separately
 * through an HttpClient from ServerAs, signed in with the same credentials and read as JSON by Get
 * or Post. Helpers that touch view models or commands run them on the UI thread through
 * phone.Ui.Invoke, then call SettleAsync before reading the screen.
 */
using System.Text;
using Newtonsoft.Json;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.Library;
using SchoolApp.Pages.Library.Views;
using SchoolApp.Pages.Polls;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels.Library;

namespace SchoolApp.Tests;

/// <summary>
/// Calendar and meetings, polls, staff tasks, the libraries and loyalty points.
/// </summary>
public class CalendarTests
{
	[Fact]
	public async Task Calendar_shows_the_days_events_and_the_chosen_pupils_stop_days()
	{
		// The header: the child picker and the page's commands (stop-day statistics, add).
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		// Open waits for the concert line rather than the title because the event list can arrive
		// after the page itself is drawn.
		var screen = await Open(phone, "Календар", "School concert");
		// The header renders as consecutive lines: title, the two command glyphs, and the selected
		// child. The bracketed entries are the ones the test later taps by their text.
		Assert.Contains("Calendar\n[\uF022]\n[\uF067]\n[Maksym Tkachenko]", screen);
		Assert.Contains("Parents' meeting of 5-A", screen);
		await phone.TapAsync("\uF022");
		// The first child's stop-day count; after the second child is picked, the same popup reads
		// 1/10.
		Assert.Contains("Used 3/10", await phone.ShowAsync());
		await phone.BackAsync();

		// Sofia (8-B) has one of ten used.
		await phone.TapAsync("Maksym Tkachenko");
		// Picks the second entry of the child picker opened by the previous tap. The 5-A meeting
		// belongs to the first child and must drop out of the list.
		await phone.PickAsync(2);
		screen = await phone.ShowAsync();
		Assert.Contains("[Sofia Tkachenko]", screen);
		Assert.DoesNotContain("Parents' meeting of 5-A", screen);
		await phone.TapAsync("\uF022");
		screen = await phone.ShowAsync();
		Assert.Contains("Used 1/10", screen);
		// The used stop day is listed with its date in dd.MM.yyyy, here two days before today.
		Assert.Contains(DateTime.Today.AddDays(-2).ToString("dd.MM.yyyy"), screen);
	}

	[Fact]
	public async Task Meeting_is_booked_changed_and_cancelled()
	{
		// The parent books the teacher's consultation from the header's add command.
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await Open(phone, "Календар", "School concert");
		await phone.TapAsync("\uF067");
		var screen = await phone.ShowAsync();
		// The add command opens the booking page with the teacher and a free slot already offered.
		Assert.Contains("Olena Kovalenko", screen);
		Assert.Contains("16:00 - 16:20", screen);
		await phone.TapAsync("[ ]");
		await phone.TypeAsync("1", "Bring the diary");
		await phone.TapAsync("Save");

		// The meeting shows on today's list and in the teacher's calendar; its time is no longer free.
		screen = await phone.ShowAsync();
		Assert.Contains("16:00 - 16:20", screen);
		Assert.Contains("Bring the diary", screen);
		var teacher = await ServerAs("teacher@school.example", "teacher123");
		// Re-reads the teacher's calendar on every call, so each assertion sees the current server
		// state. SingleOrDefault yields null once the meeting is cancelled, and the final check
		// depends on that.
		async Task<SchoolApp.Shared.Models.CalendarModel> Meeting() => (await Get<CalendarData>(teacher, "api/Calendar/GetPersonCalendarList")).CalendarList.SingleOrDefault(x => x.Type == CalendarType.OwnMeeting);
		Assert.Equal(DateTime.Today, (await Meeting()).Day);
		Assert.Equal("Bring the diary", (await Meeting()).Notes);
		var free = await Get<MeetingPersonAvailabilityData>(teacher, "api/Calendar/GetPersonAvailableTimes?configurationID=1");
		// The availability API keys days as MM.dd.yyyy, unlike the screen's dd.MM.yyyy. The booked
		// slot must be missing from today's free times.
		Assert.DoesNotContain(free.Days.Single(x => x.Day == DateTime.Today.ToString("MM.dd.yyyy")).Times, x => x.Name == "16:00 - 16:20");

		// Changed and cancelled from the meeting's own buttons.
		await phone.TapAsync("\uF303");
		await phone.TypeAsync("1", "Bring the diary and the marks");
		await phone.TapAsync("Save");
		Assert.Contains("Bring the diary and the marks", await phone.ShowAsync());
		// The edit has to reach the server, not only the phone's list.
		Assert.Equal("Bring the diary and the marks", (await Meeting()).Notes);

		await phone.TapAsync("\uF2ED");
		Assert.Null(await phone.TapAsync("Yes"));
		Assert.DoesNotContain("16:00 - 16:20", await phone.ShowAsync());
		// After the Yes confirmation the OwnMeeting entry is gone from the teacher's calendar.
		Assert.Null(await Meeting());

		// The teacher books another teacher's consultation, on its first free day.
		phone = await Phones.SignInAsync("teacher@school.example", "teacher123", keepServer: true);
		await Open(phone, "Календар", "School concert");
		await phone.TapAsync("\uF067");
		screen = await phone.ShowAsync();
		Assert.Contains("Iryna Bondar", screen);
		Assert.Contains("15:00 - 15:30", screen);
		await phone.TapAsync("[ ]");
		await phone.TapAsync("Save");
		// A booking with another teacher appears in the booker's own calendar as Meeting, not
		// OwnMeeting. Single fails if there are zero or several such entries.
		var booked = (await Get<CalendarData>(teacher, "api/Calendar/GetPersonCalendarList")).CalendarList.Single(x => x.Type == CalendarType.Meeting);
		Assert.Equal("Iryna Bondar", booked.Name);
		// The slot offered first is tomorrow's, so the booking lands on today plus one day.
		Assert.Equal(DateTime.Today.AddDays(1), booked.Day);
		Assert.Equal("15:00 - 15:30", booked.MeetingTime);
	}

	[Fact]
	public async Task Parent_answers_the_required_poll()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		var screen = await Open(phone, "Опитування", "Canteen menu survey");
		Assert.Contains("Canteen menu survey", screen);
		Assert.Contains("Time of the parents' meeting", screen);
		await phone.PickAsync(2);
		await phone.TapAsync("18:00");
		await phone.TapAsync("Finish");
		// Finishing a poll returns to the poll list, read from the current page on the UI thread.
		Assert.IsType<PollListPage>(await phone.Ui.Invoke(() => phone.CurrentPage));

		var parent = await ServerAs("parent@school.example", "parent123");
		var poll = (await Post<PollData>(parent, "api/Poll/GetPollList?pupilID=1")).PollList.Single(x => x.PollID == 2);
		Assert.True(poll.IsCompleted);
		Assert.True(poll.IsReceived);
		// The server holds the chosen answer's ID as the only selected answer.
		Assert.Equal(new[] { 212 }, poll.QuestionList[0].SelectedAnswers);
		// After this poll is answered, exactly one poll remains not completed for the parent.
		Assert.Equal(1, (await Post<UserGeneralInfoModel>(parent, "api/General/GetUserGeneralInfo?fetchDayLimits=false")).NumberOfNotCompletedPolls);
	}

	[Fact]
	public async Task Teacher_answers_a_poll_with_several_answers()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		var screen = await Open(phone, "Опитування", "Staff training topics");
		Assert.Contains("Staff training topics", screen);
		// The teacher's poll page shows the back glyph and the Survey title first. The parent-only
		// question must not appear.
		Assert.Contains("[\uF060]\nSurvey\n", screen);
		Assert.DoesNotContain("Time of the parents' meeting", screen);
		await phone.DoAsync("pick 2");
		await phone.TapAsync("Digital tools");
		await phone.TapAsync("Assessment");
		await phone.TapAsync("Finish");

		var teacher = await ServerAs("teacher@school.example", "teacher123");
		var poll = (await Post<PollData>(teacher, "api/Poll/GetPollTeacherList")).PollList.Single(x => x.PollID == 4);
		Assert.True(poll.IsCompleted);
		// Both tapped answers are kept, in ascending ID order, on the first question.
		Assert.Equal(new[] { 411, 413 }, poll.QuestionList[0].SelectedAnswers);
	}

	[Fact]
	public async Task Pupil_poll_counts_as_completed_only_when_every_question_is_answered()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Open(phone, "Опитування", "Canteen menu survey");
		Assert.Contains("Canteen menu survey", screen);
		Assert.Contains("Olympiad participants", screen);
		var pupil = await ServerAs("pupil@school.example", "pupil123");
		// Reads poll 1 for pupil 2 afresh on each call.
		async Task<PollModel> Canteen() => (await Post<PollData>(pupil, "api/Poll/GetPollPupilList?pupilID=2")).PollList.Single(x => x.PollID == 1);

		// One question of two answered: kept, but not completed.
		await phone.PickAsync(1);
		await phone.TapAsync("Good");
		await phone.TapAsync("Finish");
		var poll = await Canteen();
		// A poll with one of its two questions answered is stored but stays not completed.
		Assert.False(poll.IsCompleted);
		Assert.Equal(new[] { 111 }, poll.QuestionList[0].SelectedAnswers);

		// The second answered with the pupil's own text: completed.
		await phone.PickAsync(1);
		await phone.TapAsync("Your choice");
		await phone.TypeAsync("1", "Pancakes");
		await phone.TapAsync("Save");
		await phone.TapAsync("Finish");
		poll = await Canteen();
		Assert.True(poll.IsCompleted);
		// The second question's own-text answer is saved as SelectedCustomText, and that completes
		// the poll.
		Assert.Equal("Pancakes", poll.QuestionList[1].SelectedCustomText);
	}

	[Fact]
	public async Task Teacher_moves_a_task_on_and_comments_it()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		var screen = await Open(phone, "Завдання", "Check the olympiad entries");
		Assert.Contains("Check the olympiad entries", screen);
		Assert.DoesNotContain("Hand in the lesson plans", screen);
		await phone.TapAsync("Accept");
		var teacher = await ServerAs("teacher@school.example", "teacher123");
		async Task<UserTaskModel> Task1() => (await Get<UserTaskListModel>(teacher, "api/UserTask/GetUserTaskList?userID=teacher-1")).UserTasks.Single(x => x.ID == 1);
		// Even after Accept, the server still reports the task as New.
		Assert.Equal(MobileUserTaskStatus.New, (await Task1()).Status);

		await phone.TapAsync("Comment");
		await phone.TypeAsync("1", "Ten entries so far");
		await phone.TapAsync("Add");
		// The comment is the task's only comment and carries the typed text.
		Assert.Equal("Ten entries so far", (await Task1()).UserTaskComments.Single().Text);
	}

	[Fact]
	public async Task Teacher_works_on_a_task_it_gave_a_pupil_and_an_empty_comment_is_not_sent()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await Open(phone, "Завдання", "Check the olympiad entries");
		// The view model is taken on the UI thread so Pick can drive its filter directly.
		var vm = await phone.Ui.Invoke(() => (SchoolApp.ViewModels.UserTasks.UserTaskListViewModel)phone.CurrentPage.BindingContext);
		var screen = await Pick(phone, vm, "Sofia Tkachenko");
		Assert.Contains("Prepare the olympiad presentation", screen);
		// Picking the pupil replaces the teacher's own tasks with the tasks given to that pupil.
		Assert.DoesNotContain("Check the olympiad entries", screen);

		var pupil = await ServerAs("pupil@school.example", "pupil123");
		async Task<List<UserTaskModel>> Tasks() => (await Get<UserTaskListModel>(pupil, "api/UserTask/GetUserTaskList?userID=pupil-2")).UserTasks;
		await phone.TapAsync("Comment");
		await phone.TapAsync("Add");
		// With no text, Add leaves the comment popup on top and sends nothing; the server list
		// stays empty.
		Assert.IsType<SchoolApp.Pages.UserTasks.Popups.CommentPopupPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Assert.Empty((await Tasks()).Single().UserTaskComments);
		await phone.BackAsync();

		// Accepted, begun, finished: a finished task leaves the list.
		async Task Act() => await phone.TapAsync(await phone.Ui.Invoke(() => vm.UserTasks.Single().StatusActionText));
		await Act();
		await Act();
		Assert.Equal(MobileUserTaskStatus.InProcess, (await Tasks()).Single().Status);
		await Act();
		// Until polls for up to five seconds; the assertion passes only if the finished task
		// disappears within that time.
		Assert.DoesNotContain("Prepare the olympiad presentation", await Until(phone, screen => !screen.Contains("Prepare the olympiad presentation")));
		Assert.Empty(await Tasks());
	}

	[Fact]
	public async Task Library_catalogue_is_filtered_by_category_type_and_tags()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Open(phone, "Бібліотека", "Kobzar");
		Assert.Contains("Physics 8", screen);
		Assert.Contains("Science for kids", screen);
		Assert.Contains("The Forest Song", screen);
		// The library view model sits on the named LibraryViewContent view rather than on the
		// page. Its first top-menu command opens the filter chips.
		var vm = await phone.Ui.Invoke(() => (LibraryViewModel)phone.CurrentPage.FindByName<LibraryView>("LibraryViewContent").BindingContext);
		await Tap(phone, vm.TopMenuCommands[0]);
		// Taps a chip and returns the visible item names, comma-joined and read on the UI thread.
		async Task<string> Choose(string chip)
		{
			await phone.TapAsync(chip);
			return await phone.Ui.Invoke(() => string.Join(", ", vm.Items.Select(x => x.Name)));
		}

		Assert.Equal("Kobzar, The Forest Song", await Choose("Fiction"));
		Assert.Equal("Science for kids", await Choose("Without category"));
		// Book applied to the list left by Without category leaves nothing, so All is chosen
		// before Textbooks to start over.
		Assert.Equal("", await Choose("Book"));
		await Choose("All");
		Assert.Equal("Physics 8", await Choose("Textbooks"));
		Assert.Equal("Kobzar, Physics 8, The Forest Song", await Choose("All"));
		// Tags select into the chosen tags: a book with the Classics tag, and all again once it is taken out.
		Assert.Equal("Kobzar, The Forest Song", await Choose("Classics"));
		// Tapping Classics a second time removes it from the chosen tags, and all three items
		// return.
		Assert.Equal("Kobzar, Physics 8, The Forest Song", await Choose("Classics"));
	}

	[Fact]
	public async Task Pupil_opens_a_book_of_the_e_library()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Open(phone, "Електронна бібліотека", "Algebra 8");
		Assert.Contains("Kobzar", screen);
		Assert.Contains("School rules", screen);
		await phone.TapAsync("Open");
		screen = await phone.ShowAsync();
		Assert.Contains("Textbook for the 8th grade", screen);
		Assert.Contains("256", screen);
	}

	[Fact]
	public async Task Pupil_sees_its_own_and_borrowed_library_items()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Open(phone, "Мої книги", "Physics 8");
		// The own item's due date shows as today plus five days.
		Assert.Contains(DateTime.Today.AddDays(5).ToString("dd.MM.yyyy"), screen);
		Assert.Contains("The Forest Song", screen);
		Assert.Contains("Awaiting confirmation", screen);
		await phone.BackAsync();
		screen = await Open(phone, "Позичені книги", "Physics 8");
		Assert.Contains("The Forest Song", screen);
		// The borrowed list holds The Forest Song but not Kobzar.
		Assert.DoesNotContain("Kobzar", screen);
	}

	[Fact]
	public async Task Library_resource_is_reserved_confirmed_and_returned()
	{
		// The codes a scan opens (UserProfileViewModel.ScanQRCode): take, confirm and return of a resource.
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var pupil = await ServerAs("pupil@school.example", "pupil123");
		async Task<MyLibraryResourceInfoModel> Mine(int id) => (await Get<MyLibraryResourceInfoData>(pupil, "api/LibraryResourceInfo/GetMyLibrary")).LibraryResourceInfoList.SingleOrDefault(x => x.ID == id);
		// Opens a library page built with a resource ID and action, just as a scanned code would,
		// then checks it shows the resource and taps its button.
		async Task Scan(Func<Microsoft.Maui.Controls.Page> page, string button)
		{
			await phone.Ui.Invoke(() => SchoolApp.Base.Page.PageNavigation.NavigateAsync(page()));
			await phone.SettleAsync();
			Assert.Contains("Science for kids", await phone.ShowAsync());
			Assert.Null(await phone.TapAsync(button));
		}

		await Scan(() => new MyLibraryPage(3, null, LibraryResourceInfoAction.LibraryResourceTake), "Reserve");
		// Reserving moves resource 3 to AwaitingConfirmation; confirming makes it Borrowed;
		// returning removes it from the pupil's library.
		Assert.Equal(LibraryResourceStatus.AwaitingConfirmation, (await Mine(3)).Status);
		await Scan(() => new BorrowedLibraryPage(3, null, LibraryResourceInfoAction.LibraryResourceConfirm), "Agree");
		Assert.Equal(LibraryResourceStatus.Borrowed, (await Mine(3)).Status);
		await Scan(() => new MyLibraryPage(3, null, LibraryResourceInfoAction.LibraryResourceReturn), "Return");
		Assert.Null(await Mine(3));
	}

	[Fact]
	public async Task Library_refuses_a_resource_with_no_copy_left()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		await phone.Ui.Invoke(() => SchoolApp.Base.Page.PageNavigation.NavigateAsync(new MyLibraryPage(2, null, LibraryResourceInfoAction.LibraryResourceTake)));
		await phone.SettleAsync();
		await phone.TapAsync("Reserve");
		// With no copy left the reservation is refused with a message.
		Assert.Contains("No copy of this resource is available.", await phone.ShowAsync());
		var pupil = await ServerAs("pupil@school.example", "pupil123");
		// Exactly one entry with ID 2 remains, so the refused reservation neither added a second
		// entry nor removed the first.
		Assert.Single((await Get<MyLibraryResourceInfoData>(pupil, "api/LibraryResourceInfo/GetMyLibrary")).LibraryResourceInfoList, x => x.ID == 2);
	}

	[Fact]
	public async Task Parent_sees_the_loyalty_points_history()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		var screen = await Open(phone, "Бонуси", "Canteen paid on time");
		// The points total and entries from the seeded history.
		Assert.Contains("70", screen);
		Assert.Contains("Helped at the school fair", screen);
		Assert.Contains("Summer bonus", screen);
	}

	/// <summary>Picks a person in the page's filter.</summary>
	static async Task<string> Pick(PhoneHost.Platform.Phone phone, BasePageModel vm, string name)
	{
		// Filter models are view-model state, so selection runs on the UI thread.
		await phone.Ui.Invoke(() =>
		{
			// Pages use either a flat item picker or a grouped one. First throws if no entry
			// carries the name, which fails the test.
			if (vm.FilterModel is ItemFilterPickerModel items)
				items.OnSelect(items.Items.First(x => x.ItemName == name));
			else
			{
				var groups = (GroupFilterPickerModel)vm.FilterModel;
				groups.OnSelect(groups.GroupItems.First(x => x.ItemName == name));
			}
		});
		await phone.SettleAsync();
		return await phone.ShowAsync();
	}

	/// <summary>Taps a home tile and waits until the page shows the text.</summary>
	static async Task<string> Open(PhoneHost.Platform.Phone phone, string tile, string text)
	{
		await phone.TapAsync(tile);
		// The returned screen may lack the text if five seconds pass first; callers assert on it.
		return await Until(phone, screen => screen.Contains(text));
	}

	/// <summary>The screen once it shows what is awaited (the list's second load may come a little later), or after five seconds.</summary>
	static async Task<string> Until(PhoneHost.Platform.Phone phone, Func<string, bool> shown)
	{
		var screen = await phone.ShowAsync();
		// Up to 50 retries 100 ms apart, about five seconds. The loop stops as soon as the
		// predicate holds, and the last screen read is returned.
		for (var i = 0; i < 50 && !shown(screen); i++)
		{
			await Task.Delay(100);
			screen = await phone.ShowAsync();
		}
		return screen;
	}

	static async Task Tap(PhoneHost.Platform.Phone phone, SchoolApp.Base.Page.TopMenuCommand command)
	{
		// Runs the command with a null parameter, then waits for the resulting navigation or
		// loading to settle.
		await phone.Ui.Invoke(() => command.Command.Execute(null));
		await phone.SettleAsync();
	}

	/// <summary>A client of the server stand-in signed in as the given account.</summary>
	static async Task<HttpClient> ServerAs(string email, string password)
	{
		// Each client gets its own cookie container, so its sign-in session stays with it. The
		// trailing slash makes the relative API paths append to the base URL.
		var http = new HttpClient(new HttpClientHandler { CookieContainer = new() }) { BaseAddress = new Uri(Server.Url + "/") };
		var body = JsonConvert.SerializeObject(new UserSignInModel { LoginModel = new UserLoginModel { Identifier = email, Token = password, LoginType = LoginType.Manual } });
		(await http.PostAsync("api/Security/SignIn", new StringContent(body, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
		return http;
	}

	/// <summary>
	/// GetStringAsync throws on a non-success status before any deserializing happens.
	/// </summary>
	static async Task<T> Get<T>(HttpClient http, string path) => JsonConvert.DeserializeObject<T>(await http.GetStringAsync(path));

	/// <summary>
	/// Posts with no body, since every argument travels in the query string, and throws on a
	/// non-success status.
	/// </summary>
	static async Task<T> Post<T>(HttpClient http, string path) =>
		JsonConvert.DeserializeObject<T>(await (await http.PostAsync(path, null)).EnsureSuccessStatusCode().Content.ReadAsStringAsync());
}

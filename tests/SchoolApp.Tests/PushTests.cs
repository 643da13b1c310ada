using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhoneHost.Platform;
using SchoolApp.Base.Popups;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.Chat;
using SchoolApp.Pages.Lessons;
using SchoolApp.Pages.Meals;
using SchoolApp.Pages.Messages;
using SchoolApp.Pages.News;
using SchoolApp.Pages.Polls;
using SchoolApp.Pages.PupilReport;
using SchoolApp.Pages.Pupils;

namespace SchoolApp.Tests;

/// <summary>
/// Push notifications as OneSignal brings them while the app is open (the phone's push command):
/// each type the message factory knows reaches its configuration, which shows its popup, whose Open
/// button opens the configuration's page; and the badge counts on the home tiles.
/// </summary>
public class PushTests
{
	/// <summary>A client signed in at the server stand-in as the given account.</summary>
	static async Task<HttpClient> ServerAs(string email, string password)
	{
		var http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Server.Url) };
		var body = JsonConvert.SerializeObject(new { LoginModel = new { Identifier = email, Token = password } });
		(await http.PostAsync("api/Security/SignIn", new StringContent(body, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
		return http;
	}

	static Task<Page> CurrentPageAsync(Phone phone) => phone.Ui.Invoke(() => phone.CurrentPage);

	/// <summary>
	/// The parent's phone gets a notification of the given type and data: its configuration's popup
	/// shows the title and text; Open gives the page it opens.
	/// </summary>
	static async Task<Page> PushAndOpenAsync(Phone phone, int type, object data)
	{
		var notification = JObject.FromObject(data);
		notification["title"] = "Notice " + type;
		notification["body"] = "Something new";
		notification["notificationmessagetypeid"] = type;
		Assert.Null(await phone.PushAsync(notification.ToString()));
		var popup = await CurrentPageAsync(phone);
		Assert.IsType<PushNotificationPopupPage>(popup);
		Assert.Contains("Notice " + type + "\nSomething new", await phone.ShowAsync());
		// A notification the app shows itself stays out of the phone's tray.
		Assert.Empty(OneSignalSDK.DotNet.OneSignal.Tray);
		Assert.Null(await phone.TapAsync("Open"));
		// The popups close once the page has been opened, which may take the page's loading.
		var page = await CurrentPageAsync(phone);
		for (var i = 0; i < 20 && page == popup; i++)
		{
			await phone.SettleAsync();
			page = await CurrentPageAsync(phone);
		}
		Assert.NotSame(popup, page);
		return page;
	}

	static async Task<Phone> ParentAsync() => await Phones.SignInAsync("parent@school.example", "parent123");

	[Fact]
	public async Task Default_notification_opens_the_page_of_its_card_and_a_parent_call_refreshes_the_call_widget()
	{
		var phone = await ParentAsync();
		// The app registered its push subscription with the session (sent on sign-in).
		var session = SchoolApp.Base.Helpers.ServiceHelper.GetService<SchoolApp.Base.Session.ISession>();
		Assert.Equal(OneSignalSDK.DotNet.OneSignal.User.PushSubscription.Id, session.OneSignal.UserID);
		Assert.NotNull(session.OneSignal.UserID);

		// The parent calls from another device; a parent call notification has the home widget show it
		// (and has no page: its popup has no Open button).
		Assert.Contains("Oksana Tkachenko\nI am waiting at the gate: Maksym Tkachenko\n", await phone.ShowAsync());
		var parent = await ServerAs("parent@school.example", "parent123");
		var call = JsonConvert.SerializeObject(new { NotificationID = 2, NotifierID = 2, Text = "Please send my child out: Sofia Tkachenko" });
		(await parent.PostAsync("api/UserMessage/SendNotification", new StringContent(call, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
		Assert.Null(await phone.PushAsync("{\"title\":\"Call\",\"body\":\"Come to the gate\",\"notificationmessagetypeid\":0,\"pushnotificationtype\":22}"));
		Assert.IsType<PushNotificationPopupPage>(await CurrentPageAsync(phone));
		Assert.Equal("nothing to tap: Open", await phone.TapAsync("Open"));
		// A tap beside the popup closes it.
		await phone.Ui.Invoke(() => ((Mopups.Pages.PopupPage)phone.CurrentPage).SendBackgroundClick());
		await phone.SettleAsync();
		Assert.IsType<MainPage>(await CurrentPageAsync(phone));
		Assert.Contains("Oksana Tkachenko\nPlease send my child out: Sofia Tkachenko\n", await phone.ShowAsync());

		Assert.IsType<PupilReportListPage>(await PushAndOpenAsync(phone, 0, new { CardListType = 8 }));
		Assert.Contains("Helped classmates with fractions", await phone.ShowAsync());
	}

	[Fact]
	public async Task Workshop_timetable_card_opens_the_workshop_timetable()
	{
		var phone = await ParentAsync();
		var page = Assert.IsType<SchoolApp.Pages.Workshops.WorkshopTimeTablePage>(await PushAndOpenAsync(phone, 0, new { CardListType = 7 }));

		// Maksym's chess club is on Tuesdays: the date picker takes this week's Tuesday, the arrows move a day back and on.
		var shown = await phone.Ui.Invoke(() => page.GetVisualTreeDescendants().OfType<DatePicker>().First().Date.Value);
		var tuesday = SchoolApp.Base.Helpers.DatetimeHelper.StartOfWeek(shown, DayOfWeek.Monday).AddDays(1);
		Assert.Null(await phone.SetAsync("date", tuesday.ToString("yyyy-MM-dd")));
		Assert.Contains("Chess club", await phone.ShowAsync());
		Assert.Null(await phone.TapAsync("back.png"));
		Assert.DoesNotContain("Chess club", await phone.ShowAsync());
		Assert.Null(await phone.TapAsync("forward.png"));
		Assert.Contains("Chess club", await phone.ShowAsync());
	}

	[Fact]
	public async Task Message_count_on_the_home_tile_rises_with_a_new_message_and_falls_when_it_is_read()
	{
		var phone = await ParentAsync();
		Assert.Contains("[Повідомлення]\n[2]", await phone.ShowAsync());

		// The teacher writes to the parent (group 21, for Maksym); the app counts again when it comes back to the front.
		var teacher = await ServerAs("teacher@school.example", "teacher123");
		var body = JsonConvert.SerializeObject(new { Message = "Please sign the permission slip.", MessageGroupFromID = 1, MessageGroupoToID = 21 });
		(await teacher.PostAsync("api/UserMessage/SendMessage", new StringContent(body, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
		await phone.Ui.Invoke(() => { ((IWindow)phone.Window).Stopped(); ((IWindow)phone.Window).Resumed(); });
		await phone.SettleAsync();
		Assert.Contains("[Повідомлення]\n[3]", await phone.ShowAsync());

		// Reading the conversation with Olena Kovalenko leaves only the message from the other teacher.
		Assert.Null(await phone.TapAsync("Повідомлення"));
		Assert.Null(await phone.PickAsync(1));
		Assert.Contains("Please sign the permission slip.", await phone.ShowAsync());
		Assert.Null(await phone.BackAsync());
		Assert.Null(await phone.BackAsync());
		Assert.IsType<MainPage>(await CurrentPageAsync(phone));
		Assert.Contains("[Повідомлення]\n[1]", await phone.ShowAsync());
	}

	[Fact]
	public async Task Notifications_left_to_the_tray_open_their_page_when_tapped()
	{
		var phone = await ParentAsync();
		// A type no configuration knows is left to the system; tapped, the default configuration opens its card.
		Assert.Null(await phone.PushAsync("{\"title\":\"Notice\",\"body\":\"New school news\",\"notificationmessagetypeid\":99,\"CardListType\":1}"));
		Assert.IsType<MainPage>(await CurrentPageAsync(phone));
		Assert.Single(OneSignalSDK.DotNet.OneSignal.Tray);
		Assert.Null(await phone.OpenPushAsync());
		Assert.IsType<NewsListPage>(await CurrentPageAsync(phone));
		Assert.Empty(OneSignalSDK.DotNet.OneSignal.Tray);

		// While a notification popup is open the next one goes to the tray; tapped, its chat opens and the popup goes.
		Assert.Null(await phone.PushAsync("{\"title\":\"Poll\",\"body\":\"A new poll\",\"notificationmessagetypeid\":5}"));
		Assert.IsType<PushNotificationPopupPage>(await CurrentPageAsync(phone));
		Assert.Null(await phone.PushAsync("{\"title\":\"Chat\",\"body\":\"A new chat message\",\"notificationmessagetypeid\":11,\"ChatId\":1}"));
		Assert.Null(await phone.OpenPushAsync());
		Assert.IsType<ChatPage>(await CurrentPageAsync(phone));
		Assert.Empty(Mopups.Services.MopupService.Instance.PopupStack);
		Assert.Equal("no notification in the tray", await phone.OpenPushAsync());
	}

	[Fact]
	public async Task Menu_overview_notification_opens_the_meals_overview()
	{
		var phone = await ParentAsync();
		Assert.IsType<MenuPupilOverviewPage>(await PushAndOpenAsync(phone, 1, new { ClassId = 1 }));
	}

	[Fact]
	public async Task News_notification_opens_the_news_item_and_reading_it_lowers_the_news_count()
	{
		var phone = await ParentAsync();
		Assert.Contains("[Новини]\n[4]", await phone.ShowAsync());
		Assert.IsType<NewsPage>(await PushAndOpenAsync(phone, 2, new { NewsId = 2 }));
		Assert.Contains("The parents' meeting of 5-A is on Friday at 18:00.", await phone.ShowAsync());
		Assert.Null(await phone.BackAsync());
		Assert.IsType<MainPage>(await CurrentPageAsync(phone));
		Assert.Contains("[Новини]\n[3]", await phone.ShowAsync());
	}

	[Fact]
	public async Task Message_notification_opens_the_conversation()
	{
		var phone = await ParentAsync();
		Assert.IsType<MessageListPage>(await PushAndOpenAsync(phone, 3, new { MessageGroupFromId = 21, MessageGroupToId = 1 }));
		Assert.Contains("Maksym did not hand in his mathematics homework.", await phone.ShowAsync());
	}

	[Fact]
	public async Task Class_notification_opens_the_class()
	{
		var phone = await ParentAsync();
		Assert.IsType<PupilClassPage>(await PushAndOpenAsync(phone, 4, new { ClassId = 1 }));
		Assert.Contains("Maksym Tkachenko", await phone.ShowAsync());
	}

	[Fact]
	public async Task Poll_notification_opens_the_parents_poll_list()
	{
		var phone = await ParentAsync();
		Assert.IsType<PollTeacherListPage>(await PushAndOpenAsync(phone, 5, new { PollId = 2 }));
		Assert.Contains("Time of the parents' meeting", await phone.ShowAsync());
	}

	[Fact]
	public async Task Pupil_report_notification_opens_the_reports()
	{
		var phone = await ParentAsync();
		Assert.IsType<PupilReportListPage>(await PushAndOpenAsync(phone, 6, new { PupilReportId = 1 }));
	}

	[Fact]
	public async Task Timetable_notification_opens_the_lesson()
	{
		var phone = await ParentAsync();
		var http = await ServerAs("parent@school.example", "parent123");
		var week = JArray.Parse(await (await http.PostAsync("api/Timetable/GetPupilTimetable?pupilID=1&date=" + DateTime.Today.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture), null)).Content.ReadAsStringAsync());
		// A lesson of Maksym's this week (the app looks the lesson up in the current week).
		var lesson = week.First(x => (int)x["TimetableType"] == 1);
		Assert.IsType<TimetableItemPage>(await PushAndOpenAsync(phone, 7, new { TimetableId = (int)lesson["ID"], TimetableType = 1 }));
		Assert.Contains("Mathematics", await phone.ShowAsync());
	}

	[Fact]
	public async Task Chat_notification_opens_the_chat()
	{
		var phone = await ParentAsync();
		Assert.IsType<ChatPage>(await PushAndOpenAsync(phone, 11, new { ChatId = 1, MessageId = 1 }));
		Assert.Contains("The meeting is on Friday at 18:00.", await phone.ShowAsync());
	}

	[Fact]
	public async Task Class_message_notification_opens_the_class_wall()
	{
		var phone = await ParentAsync();
		Assert.IsType<ClassWallPage>(await PushAndOpenAsync(phone, 15, new { ClassId = 1, MessageId = 1 }));
		Assert.Contains("Photos from the science fair.", await phone.ShowAsync());
	}
}

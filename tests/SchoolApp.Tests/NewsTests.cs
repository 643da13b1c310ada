/*
 * End-to-end tests that drive the app on a simulated phone signed in as a seeded parent or
 * teacher, tapping and typing on visible screen text. Each outcome is checked twice: on the
 * rendered screen, and by asking the server directly over HTTP, often as another user. Every test
 * signs in through Phones.SignInAsync, which starts the server afresh, so each one begins from the
 * same seeded data, such as four news items for the parent and one post on the 5-A wall.
 */
using Newtonsoft.Json.Linq;
using PhoneHost.Platform;
using SchoolApp.Pages.News;

namespace SchoolApp.Tests;

public class NewsTests
{
	/// <summary>
	/// One shared client for plain fetches that need no sign-in of their own, such as stored file
	/// URLs; signed-in calls go through AskAsync's own clients instead.
	/// </summary>
	static readonly HttpClient Http = new();

	/// <summary>
	/// Asks the server as a seeded user (parent, pupil, teacher) signed in over HTTP: a GET, or a POST
	/// when a JSON body is given. A refused request gives its status code.
	/// </summary>
	static async Task<JToken> AskAsync(string user, string path, string json = null)
	{
		// A new cookie container per call keeps one user's sign-in cookie out of another user's
		// requests, which is why the client is created and disposed on every call.
		using var client = new HttpClient(new HttpClientHandler { CookieContainer = new System.Net.CookieContainer() }) { BaseAddress = new Uri(Server.Url) };
		var signIn = "{\"LoginModel\":{\"Identifier\":\"" + user + "@school.example\",\"Token\":\"" + user + "123\"}}";
		(await client.PostAsync("api/Security/SignIn", new StringContent(signIn, System.Text.Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
		// Only a null body gives a GET. An empty string still counts as a body and gives a POST,
		// which the AddReaction and GetUserGeneralInfo calls rely on.
		var answer = json == null ? await client.GetAsync(path) : await client.PostAsync(path, new StringContent(json, System.Text.Encoding.UTF8, "application/json"));
		// The status code converts implicitly to an integer JToken, so a refused request returns,
		// say, 403 instead of throwing. Callers that cast the result to bool or read a property
		// then fail on that value.
		return answer.IsSuccessStatusCode ? JToken.Parse(await answer.Content.ReadAsStringAsync()) : (int)answer.StatusCode;
	}

	/// <summary>Taps what the screen shows; a miss fails with the screen.</summary>
	static async Task TapAsync(Phone phone, string text)
	{
		// The phone returns null when the tap found its target, and an error text otherwise.
		var error = await phone.TapAsync(text);
		// The failure message carries the whole screen dump, so a missed tap shows what was
		// actually visible.
		Assert.True(error == null, error + "\n" + await phone.ShowAsync());
	}

	[Fact]
	public async Task Parent_reads_the_school_news_and_marks_all_as_seen()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await TapAsync(phone, "Новини");
		var screen = await phone.ShowAsync();
		Assert.IsType<NewsListPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Assert.Contains("Parents' meeting in 5-A", screen);
		Assert.Contains("8-B museum trip", screen);
		// School rules is pinned public information (see the test below) and is kept out of the
		// news list.
		Assert.DoesNotContain("School rules", screen);
		// The icon button asks for confirmation, which the next tap gives; the server check after
		// it shows every item received.
		await TapAsync(phone, "\uF06E");
		await TapAsync(phone, "Yes");

		var news = await AskAsync("parent", "api/News/GetNewsList?getLast=false");
		// getLast=false asks for the whole list: the four items seeded for this parent.
		Assert.Equal(4, news.Count());
		Assert.All(news, x => Assert.True((bool)x["IsReceived"]));
		// The pupil's own read marks stay its own.
		news = await AskAsync("pupil", "api/News/GetNewsList?getLast=false");
		// The pupil is a separate account, so marking as seen is recorded per user.
		Assert.Contains(news, x => !(bool)x["IsReceived"]);
	}

	[Fact]
	public async Task Parent_opens_a_news_item_reacts_and_downloads_its_file()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await TapAsync(phone, "Новини");
		// PickAsync returns null when the third list item was picked; the next check shows that
		// item's text opened.
		Assert.Null(await phone.PickAsync(3));
		var screen = await phone.ShowAsync();
		Assert.Contains("The timetable for the second term is published.", screen);

		await TapAsync(phone, "Timetable term 2.pdf");
		// Device.Opened records every address the app hands to the system to open.
		Assert.Contains("https://files.school.example/news/37_1_timetable.pdf", phone.Device.Opened);

		// The second reaction button (its face is an icon).
		await phone.Ui.Invoke(() => Screen.Tap(phone.CurrentPage.FindByName<Element>("reaction2")));
		// Waits for the work started by the tap to finish before the screen is read.
		await phone.SettleAsync();
		Assert.DoesNotContain("What is your reaction", await phone.ShowAsync());

		// ID 1 is the item reacted to on screen.
		var news = (await AskAsync("parent", "api/News/GetNewsList?getLast=false")).Single(x => (int)x["ID"] == 1);
		Assert.True((bool)news["HasReaction"]);
		Assert.True((bool)news["IsReceived"]);
		// A second reaction to the same news is refused.
		Assert.False((bool)await AskAsync("parent", "api/News/AddReaction?newsId=1&reaction=1", ""));
	}

	[Fact]
	public async Task Parent_reads_the_pinned_public_information()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await TapAsync(phone, "Важлива інформація");
		var screen = await phone.ShowAsync();
		Assert.Contains("School rules", screen);
		// Class news stays out of the public information page.
		Assert.DoesNotContain("8-B museum trip", screen);
	}

	[Fact]
	public async Task Teacher_publishes_class_news()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await TapAsync(phone, "Новини");
		// The icon opens the send page, as the title test below confirms.
		await TapAsync(phone, "\uF067");
		// A photo and a programme from the phone's gallery and files.
		var data = Path.GetDirectoryName(phone.Device.AppDataDirectory);
		File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(data, "Pictures")).FullName, "track.jpg"), [0xFF, 0xD8, 0xFF, 0xD9]);
		File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(data, "Documents")).FullName, "programme.pdf"), "%PDF-1.4 programme");
		await TapAsync(phone, "\uF030");
		await TapAsync(phone, "Add photo");
		await TapAsync(phone, "Save");
		await TapAsync(phone, "\uF15B");
		await TapAsync(phone, "Add file");
		Assert.Contains("programme.pdf", await phone.ShowAsync());
		await TapAsync(phone, "Save");
		// Fields are addressed by position: 1 is the title, 2 the message.
		Assert.Null(await phone.TypeAsync("1", "Sports day"));
		Assert.Null(await phone.TypeAsync("2", "Sports day is on Friday."));
		await TapAsync(phone, "Send");

		Assert.IsType<NewsListPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		// Sent to 5-A, parents and pupils: the parent of a 5-A pupil reads it, the 8-B pupil does not.
		var news = await AskAsync("parent", "api/News/GetNewsList?getLast=false");
		var sent = news.Single(x => (string)x["Title"] == "Sports day");
		Assert.Equal("Sports day is on Friday.", (string)sent["Message"]);
		// Uploaded images are stored under the server's /blob/ path.
		Assert.StartsWith(Server.Url + "/blob/", (string)sent["ImageList"].Single()["StorageURL"]);
		var file = sent["FileList"].Single();
		Assert.Equal("programme.pdf", (string)file["Name"]);
		// The file's content comes back byte for byte from its stored address.
		Assert.Equal("%PDF-1.4 programme", await Http.GetStringAsync((string)file["StorageURL"]));
		news = await AskAsync("pupil", "api/News/GetNewsList?getLast=false");
		Assert.DoesNotContain(news, x => (string)x["Title"] == "Sports day");
	}

	[Fact]
	public async Task Parent_reads_the_class_wall_and_reacts()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await TapAsync(phone, "Стіна класу");
		Assert.Contains("Photos from the science fair.", await phone.ShowAsync());
		// Seen: only the 8-B post stays unread.
		Assert.Equal(1, (int)(await AskAsync("parent", "api/General/GetUserGeneralInfo?fetchDayLimits=false", ""))["NumberOfUnreadClassMessages"]);

		// The parent's heart becomes a thumbs-up.
		await TapAsync(phone, "\uF164 0");
		var screen = await phone.ShowAsync();
		Assert.Contains("\uF004 0", screen);
		Assert.Contains("\uF164 1", screen);
		// classID 1 is 5-A, whose wall holds the single seeded post.
		var post = (await AskAsync("parent", "api/ClassMessage/GetClassMessages?classID=1"))["Messages"].Single();
		Assert.Equal(["Oksana Tkachenko"], post["Reactions"].Single(x => (int)x["ReactionID"] == 2)["SelectedUsers"].Values<string>());
		Assert.Empty(post["Reactions"].Single(x => (int)x["ReactionID"] == 1)["SelectedUsers"]);
	}

	[Fact]
	public async Task Teacher_posts_edits_publishes_and_deletes_on_the_class_wall()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await TapAsync(phone, "Стіна класу");
		await TapAsync(phone, "\uF067");
		Assert.Null(await phone.TypeAsync("1", "Bring your sports kit tomorrow."));
		await TapAsync(phone, "Save");
		Assert.Null(await phone.PickAsync(1));
		// A photo, a video and a file from the phone.
		var data = Path.GetDirectoryName(phone.Device.AppDataDirectory);
		File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(data, "Pictures")).FullName, "kit.jpg"), [0xFF, 0xD8, 0xFF, 0xD9]);
		File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(data, "Documents")).FullName, "kit-list.pdf"), "%PDF-1.4 kit");
		await TapAsync(phone, "Photo");
		await TapAsync(phone, "Add photo");
		await TapAsync(phone, "Save");
		File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(data, "Movies")).FullName, "warmup.mp4"), [0, 0, 0, 24, 0x66, 0x74, 0x79, 0x70]);
		await TapAsync(phone, "Video");
		await TapAsync(phone, "Add video");
		await TapAsync(phone, "Save");
		await TapAsync(phone, "Files");
		await TapAsync(phone, "Add file");
		await TapAsync(phone, "Save");
		// The attachment row lists the video and the file by name.
		Assert.Contains("[warmup.mp4] | [kit-list.pdf]", await phone.ShowAsync());
		await TapAsync(phone, "[Publish]");
		await TapAsync(phone, "[Publish]");
		await TapAsync(phone, "Edit");
		Assert.Null(await phone.TypeAsync("1", "Bring your sports kit on Monday."));
		await TapAsync(phone, "Save");
		Assert.Contains("Bring your sports kit on Monday.", await phone.ShowAsync());

		// The parent of a 5-A pupil now reads the published post.
		var post = (await AskAsync("parent", "api/ClassMessage/GetClassMessages?classID=1"))["Messages"].First();
		Assert.Equal("Bring your sports kit on Monday.", (string)post["Message"]);
		// A parent may read the post but not edit it.
		Assert.False((bool)post["IsEditable"]);
		Assert.Single(post["Photos"]);
		Assert.Equal("warmup.mp4", (string)post["Videos"].Single()["Name"]);
		Assert.Equal("%PDF-1.4 kit", await Http.GetStringAsync((string)post["Files"].Single()["StorageURL"]));

		await TapAsync(phone, "Delete");
		// The confirmation is an Acr.UserDialogs dialog: the user answers Yes.
		Assert.Null(await phone.TapAsync("Yes"));
		await phone.SettleAsync();
		Assert.DoesNotContain("sports kit", await phone.ShowAsync());
		// After the delete only the seeded post is left on the wall.
		Assert.Single((await AskAsync("teacher", "api/ClassMessage/GetClassMessages?classID=1"))["Messages"]);
	}

	[Fact]
	public async Task Parent_sees_the_class_and_opens_a_pupil()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await TapAsync(phone, "Мій клас");
		Assert.Contains("Maksym Tkachenko", await phone.ShowAsync());
		// Sofia's class: all its pupils.
		await TapAsync(phone, "5-A");
		Assert.Null(await phone.PickAsync(2));
		var screen = await phone.ShowAsync();
		Assert.Contains("Dmytro Lysenko", screen);
		Assert.DoesNotContain("Maksym Tkachenko", screen);

		await TapAsync(phone, "Sofia Tkachenko");
		Assert.IsType<SchoolApp.Pages.Pupils.PupilProfilePage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		screen = await phone.ShowAsync();
		Assert.Contains("Sofia Tkachenko", screen);
		Assert.Contains("Class: 8-B", screen);
	}

	[Fact]
	public async Task Teacher_opens_the_class_wall_web_page()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		// A school that opens its class wall as a web page.
		await phone.Ui.Invoke(() => SchoolApp.Base.Helpers.ServiceHelper.GetService<SchoolApp.Base.Session.ISession>().SchoolDataModel.AppStyle.AppConfigurationModel.OpenClassWallInApp = false);
		await TapAsync(phone, "Стіна класу");
		var screen = await phone.ShowAsync();
		// The address the app builds for the web wall, with isApp=1 marking the request as coming
		// from the app.
		var address = Server.Url + "/ClassWall?ClassID=1&isApp=1";
		// The screen dump renders a web view as its address followed by the cookies it carries.
		Assert.Contains("{web: " + address + " cookies: ", screen);
		// The ASP.NET Core Identity cookie is the one that carries the app's sign-in to the web
		// page.
		Assert.Contains(".AspNetCore.Identity.Application", screen);

		// The page the web view loads with the app's sign-in cookie.
		var cookie = await phone.Ui.Invoke(() => phone.CurrentPage.GetVisualTreeDescendants().OfType<SchoolApp.Base.Controls.CookieWebView>().Single().CookieList);
		var request = new HttpRequestMessage(HttpMethod.Get, address);
		// The web view's cookies are joined as "name=value; name=value" to replay its request
		// outside the app.
		request.Headers.Add("Cookie", string.Join("; ", cookie.Select(x => x.Name + "=" + x.Value)));
		var page = await (await Http.SendAsync(request)).Content.ReadAsStringAsync();
		Assert.Contains("<h1>5-A</h1>", page);
		Assert.Contains("Photos from the science fair.", page);
	}

	[Fact]
	public async Task Class_news_without_a_title_is_not_sent()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await TapAsync(phone, "Новини");
		await TapAsync(phone, "\uF067");
		Assert.Null(await phone.TypeAsync("2", "No title here."));
		await TapAsync(phone, "Send");
		// Without a title the page shows an alert and sends nothing; the next tap dismisses it.
		Assert.Contains("Message title and class must not be empty", await phone.ShowAsync());
		await TapAsync(phone, "OK");

		Assert.IsType<NewsSendPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		// Still four items, so nothing reached the server.
		Assert.Equal(4, (await AskAsync("teacher", "api/News/GetNewsList?getLast=false")).Count());
	}

	[Fact]
	public async Task Class_wall_loads_older_posts_and_keeps_drafts_from_parents()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		// Meanwhile the teacher has written 21 posts on the 5-A wall, all published but the last.
		for (var i = 1; i <= 21; i++)
		{
			// CreateMessage answers with the new post's ID as a JSON number.
			var id = (int)await AskAsync("teacher", "api/ClassMessage/CreateMessage", "{\"ClassID\":1,\"Message\":\"Notice " + i + "\"}");
			// The 21st post stays a draft, which the parent must not see (checked at the end).
			if (i < 21) Assert.True((bool)await AskAsync("teacher", "api/ClassMessage/PublishMessage", "{\"ID\":" + id + "}"));
		}
		await TapAsync(phone, "Стіна класу");
		var screen = await phone.ShowAsync();
		// The closing bracket makes the match exact, since "Notice 1" alone would also match
		// Notice 10 to Notice 20. The 20 published notices fill the first page and push the seeded
		// post off it.
		Assert.Contains("Notice 1]", screen);
		Assert.DoesNotContain("Photos from the science fair.", screen);
		// A parent may not write on the wall.
		Assert.DoesNotContain("\uF067", screen);

		// The list scrolled to its end asks for the posts before the oldest shown.
		Assert.Null(await phone.ScrollAsync("end"));
		screen = await phone.ShowAsync();
		// The seeded post now shows as row 21, after the 20 notices; the draft is still absent.
		Assert.Contains("21. [Olena Kovalenko] | [05.12.2026 | 14:00] | [Photos from the science fair.]", screen);
		Assert.DoesNotContain("Notice 21", screen);
	}
}

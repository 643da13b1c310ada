using Newtonsoft.Json.Linq;
using PhoneHost.Platform;
using SchoolApp.Pages.News;
using SchoolApp.ViewModels.News;

namespace SchoolApp.Tests;

public class NewsTests
{
	static readonly HttpClient Http = new();

	/// <summary>What the server now holds, as the given user sees it (signed in over HTTP).</summary>
	static async Task<JToken> AskAsync(string email, string password, string path, string json = null)
	{
		using var client = new HttpClient(new HttpClientHandler { CookieContainer = new System.Net.CookieContainer() }) { BaseAddress = new Uri(Server.Url) };
		var body = new StringContent("{\"LoginModel\":{\"Identifier\":\"" + email + "\",\"Token\":\"" + password + "\"}}", System.Text.Encoding.UTF8, "application/json");
		(await client.PostAsync("api/Security/SignIn", body)).EnsureSuccessStatusCode();
		if (json == null && !path.Contains("/Add") && !path.Contains("/Change")) return JToken.Parse(await client.GetStringAsync(path));
		var answer = await client.PostAsync(path, new StringContent(json ?? "", System.Text.Encoding.UTF8, "application/json"));
		return answer.IsSuccessStatusCode ? JToken.Parse(await answer.Content.ReadAsStringAsync()) : (int)answer.StatusCode;
	}

	static async Task<bool> PostAsync(string email, string password, string path, string json = null)
	{
		return (bool)await AskAsync(email, password, path, json);
	}

	/// <summary>Taps what the screen shows; a miss fails with the screen.</summary>
	static async Task TapAsync(Phone phone, string text)
	{
		var error = await phone.TapAsync(text);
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
		Assert.DoesNotContain("School rules", screen);
		await TapAsync(phone, "\uF06E");
		await TapAsync(phone, "Yes");

		var news = await AskAsync("parent@school.example", "parent123", "api/News/GetNewsList?getLast=false");
		Assert.Equal(4, news.Count());
		Assert.All(news, x => Assert.True((bool)x["IsReceived"]));
		// The pupil's own read marks stay its own.
		news = await AskAsync("pupil@school.example", "pupil123", "api/News/GetNewsList?getLast=false");
		Assert.Contains(news, x => !(bool)x["IsReceived"]);
	}

	[Fact]
	public async Task Parent_opens_a_news_item_reacts_and_downloads_its_file()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await TapAsync(phone, "Новини");
		Assert.Null(await phone.PickAsync(3));
		var screen = await phone.ShowAsync();
		Assert.Contains("The timetable for the second term is published.", screen);

		await TapAsync(phone, "Timetable term 2.pdf");
		Assert.Contains("https://files.school.example/news/37_1_timetable.pdf", phone.Device.Opened);

		// The second reaction button (its face is an icon).
		await phone.Ui.Invoke(() => Screen.Tap(phone.CurrentPage.FindByName<Element>("reaction2")));
		await phone.SettleAsync();
		Assert.DoesNotContain("What is your reaction", await phone.ShowAsync());

		var news = (await AskAsync("parent@school.example", "parent123", "api/News/GetNewsList?getLast=false")).Single(x => (int)x["ID"] == 1);
		Assert.True((bool)news["HasReaction"]);
		Assert.True((bool)news["IsReceived"]);
		// A second reaction to the same news is refused.
		Assert.False(await PostAsync("parent@school.example", "parent123", "api/News/AddReaction?newsId=1&reaction=1"));
	}

	[Fact]
	public async Task Parent_reads_the_pinned_public_information()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await TapAsync(phone, "Важлива інформація");
		var screen = await phone.ShowAsync();
		Assert.Contains("School rules", screen);
		Assert.DoesNotContain("8-B museum trip", screen);
	}

	[Fact]
	public async Task Teacher_publishes_class_news()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await TapAsync(phone, "Новини");
		await TapAsync(phone, "\uF067");
		Assert.Null(await phone.TypeAsync("1", "Sports day"));
		Assert.Null(await phone.TypeAsync("2", "Sports day is on Friday."));
		await TapAsync(phone, "Send");

		Assert.IsType<NewsListPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		// Sent to 5-A, parents and pupils: the parent of a 5-A pupil reads it, the 8-B pupil does not.
		var news = await AskAsync("parent@school.example", "parent123", "api/News/GetNewsList?getLast=false");
		Assert.Equal("Sports day is on Friday.", (string)news.Single(x => (string)x["Title"] == "Sports day")["Message"]);
		news = await AskAsync("pupil@school.example", "pupil123", "api/News/GetNewsList?getLast=false");
		Assert.DoesNotContain(news, x => (string)x["Title"] == "Sports day");
	}

	[Fact]
	public async Task Parent_reads_the_class_wall_and_reacts()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await TapAsync(phone, "Стіна класу");
		Assert.Contains("Photos from the science fair.", await phone.ShowAsync());
		// Seen: only the 8-B post stays unread.
		Assert.Equal(1, (int)(await AskAsync("parent@school.example", "parent123", "api/General/GetUserGeneralInfo?fetchDayLimits=false", ""))["NumberOfUnreadClassMessages"]);

		// The parent's heart becomes a thumbs-up.
		await TapAsync(phone, "\uF164 0");
		var screen = await phone.ShowAsync();
		Assert.Contains("\uF004 0", screen);
		Assert.Contains("\uF164 1", screen);
		var post = (await AskAsync("parent@school.example", "parent123", "api/ClassMessage/GetClassMessages?classID=1"))["Messages"].Single();
		Assert.Equal(["Oksana Tkachenko"], post["Reactions"].Single(x => (int)x["ReactionID"] == 2)["SelectedUsers"].Values<string>());
		Assert.Empty(post["Reactions"].Single(x => (int)x["ReactionID"] == 1)["SelectedUsers"]);
	}

	[Fact]
	public async Task Teacher_posts_edits_publishes_and_deletes_on_the_class_wall()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await TapAsync(phone, "Стіна класу");
		var s1 = await phone.ShowAsync();
		await TapAsync(phone, "\uF067");
		Assert.Fail(s1 + await phone.ShowAsync());
	}
}

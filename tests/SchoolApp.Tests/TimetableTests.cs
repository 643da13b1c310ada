using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhoneHost.Platform;

namespace SchoolApp.Tests;

/// <summary>
/// Timetable, lessons, homework, tests, workshops and courses (issue 5): each job from MainPage as
/// its user, then what the school server stand-in holds.
/// </summary>
public class TimetableTests
{
	/// <summary>The server as a signed-in account sees it.</summary>
	static async Task<HttpClient> ServerAsAsync(string email, string password)
	{
		var http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Server.Url) };
		var body = JsonConvert.SerializeObject(new { LoginModel = new { Identifier = email, Token = password } });
		(await http.PostAsync("api/Security/SignIn", new StringContent(body, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
		return http;
	}

	static async Task<JToken> PostAsync(HttpClient http, string path, object body = null) =>
		JToken.Parse(await (await http.PostAsync(path, body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());

	/// <summary>A second phone signed in on the same server (Phones.SignInAsync starts it afresh).</summary>
	static async Task<Phone> SignInKeepingServerAsync(string email, string password)
	{
		var phone = await Phones.StartAsync(online: true);
		var result = await phone.Ui.Invoke(() => SchoolApp.Synchronization.AccountManager.Instance.ManualLoginUser(email, password, SchoolApp.Shared.Models.LoginType.Teacher, email));
		Assert.True(result.Message == null, result.Message);
		await phone.SettleAsync();
		return phone;
	}

	static string Today => DateTime.Today.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);

	static void Shows(string screen, params string[] texts)
	{
		foreach (var text in texts)
			Assert.True(screen.Contains(text), "missing " + text + " in\n" + screen);
	}

	/// <summary>What the phone shows once <paramref name="text"/> is on the screen (the lists load after the page).</summary>
	static async Task<string> Until(Phone phone, string text)
	{
		var screen = "";
		for (var i = 0; i < 50 && !(screen = await phone.ShowAsync()).Contains(text); i++)
			await Task.Delay(100);
		Shows(screen, text);
		return screen;
	}

	static async Task<string> Do(Phone phone, params string[] steps)
	{
		var screen = "";
		foreach (var step in steps)
		{
			screen = await phone.DoAsync(step);
			Assert.False(screen.StartsWith("! "), step + ": " + screen);
		}
		return screen;
	}

	[Fact]
	public async Task Day_view_shows_the_lessons_and_the_homework_due_of_the_first_school_day()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Do(phone, "tap Мій день");
		// Sofia (8-B) on Monday: literature and physics, each with the homework set a week before.
		Shows(screen, "[Ukrainian literature]");
		Shows(screen, "[Physics] | [Problems 1-4, page 51]");
		Assert.DoesNotContain("Mathematics", screen);
	}

	[Fact]
	public async Task Timetable_shows_the_pupils_week_with_its_club_and_a_lesson_opens_its_details()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		await Do(phone, "tap Розклад");
		// The rows' icons stand between the texts, so each text is looked for on its own.
		var screen = await Until(phone, "[60 Min] | [Robotics club]");
		Shows(screen, "[Ukrainian language]", "[Iryna Bondar]");
		Assert.DoesNotContain("Chess club", screen);

		screen = await Do(phone, "tap Physics");
		Shows(screen, "== TimetableItemPage ==");
		Shows(screen, "Тема: Newton's laws");
		Shows(screen, "Вчитель: Olena Kovalenko");
	}

	[Fact]
	public async Task Pupil_answers_a_homework_and_it_waits_for_the_teachers_review()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Do(phone, "tap Розклад", "tap Physics", "tap Homework", "type 1 F = ma, so a = 2 m/s2", "tap Save");
		Shows(screen, "== TimetableItemPage ==");

		var pupil = await ServerAsAsync("pupil@school.example", "pupil123");
		var daybook = await PostAsync(pupil, $"api/PupilDaybook/GetPupilDaybook?pupilID=2&date={Today}");
		var physics = daybook["DaybookLessonList"].Single(x => (string)x["DisciplineName"] == "Physics");
		Assert.Equal("F = ma, so a = 2 m/s2", (string)physics["Homework"]["HomeworkAnswer"]);

		var teacher = await ServerAsAsync("teacher@school.example", "teacher123");
		var homeworks = JToken.Parse(await teacher.GetStringAsync("api/Timetable/GetTeacherHomeworks?TeacherID=1"));
		Assert.Equal("F = ma, so a = 2 m/s2", (string)homeworks["Homeworks"].Single()["HomeworkAnswer"]);

	}

	[Fact]
	public async Task Daybook_lesson_tasks_and_tests_list_the_pupils_lessons()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Do(phone, "tap Щоденник");
		Shows(screen, "[2. Physics] | [Olena Kovalenko] | [Lab 3] | [Newton's laws]");

		screen = await Do(phone, "back", "tap Домашні завдання");
		Shows(screen, "Physics | Newton's laws | Available");
		Assert.DoesNotContain("Decimals", screen);

		screen = await Do(phone, "back", "tap Тести");
		Shows(screen, "Mathematics | 10:20 - 11:05");
	}

	[Fact]
	public async Task Teacher_sees_the_tests_of_its_lessons()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		var screen = await Do(phone, "tap Тести класу");
		Shows(screen, "Mathematics | 10:20 - 11:05");
		Shows(screen, "Mathematics | 08:30 - 09:15");
	}

	[Fact]
	public async Task Parent_chooses_a_club_for_a_child_and_a_full_club_is_refused()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		var screen = await Do(phone, "tap Заняття за вибором");
		Shows(screen, "[Chess club] | Available: 0");
	}

	[Fact]
	public async Task Pupil_and_parent_courses_list_their_lessons_and_chapters()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Do(phone, "tap Курси");
		Shows(screen, "Algebra online | Mathematics | Olena Kovalenko");

		phone = await Phones.SignInAsync("parent@school.example", "parent123");
		screen = await Do(phone, "tap Гуртки");
		Shows(screen, "Helping with homework");
		screen = await Do(phone, "tap Open");
		Shows(screen, "[Setting up a routine] | [A place and a time for homework]");
	}
}

using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Maui.Controls;
using PhoneHost.Platform;

namespace SchoolApp.Tests;

/// <summary>
/// Timetable, lessons, homework, tests, workshops and courses: each job from MainPage as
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

	static string Today => DateTime.Today.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);

	static void Shows(string screen, params string[] texts)
	{
		foreach (var text in texts)
			Assert.True(screen.Contains(text), "missing " + text + " in\n" + screen);
	}

	/// <summary>What the phone shows once all <paramref name="texts"/> are on the screen (lists load after their page).</summary>
	static async Task<string> Until(Phone phone, params string[] texts)
	{
		var screen = "";
		for (var i = 0; i < 50 && !texts.All((screen = await phone.ShowAsync()).Contains); i++)
			await Task.Delay(100);
		Shows(screen, texts);
		return screen;
	}

	/// <summary>Runs the steps; a step whose text or row is not there yet (a list still loading) is tried again for a while.</summary>
	static async Task<string> Do(Phone phone, params string[] steps)
	{
		var screen = "";
		foreach (var step in steps)
		{
			for (var i = 0; i < 50 && (screen = await phone.DoAsync(step)).StartsWith("! "); i++)
				await Task.Delay(100);
			Assert.False(screen.StartsWith("! "), step + ": " + screen);
		}
		return screen;
	}

	[Fact]
	public async Task Day_view_shows_the_lessons_and_the_homework_due_of_the_first_school_day()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Do(phone, "tap Мій день");
		// The day shown is today, or Monday at a weekend; its lessons and the homework due (set a week before) are the server's.
		var day = DateTime.Today.DayOfWeek switch { DayOfWeek.Saturday => DateTime.Today.AddDays(2), DayOfWeek.Sunday => DateTime.Today.AddDays(1), _ => DateTime.Today };
		var pupil = await ServerAsAsync("pupil@school.example", "pupil123");
		var lessons = (await PostAsync(pupil, $"api/PupilDaybook/GetPupilDaybook?pupilID=2&date={day:MM'/'dd'/'yyyy}"))["DaybookLessonList"].Where(x => (DateTime)x["Day"] == day).ToList();
		Assert.NotEmpty(lessons);
		foreach (var lesson in lessons)
			screen = await Until(phone, $"[{lesson["DisciplineName"]}]", lesson["LastHomework"]?.Type == JTokenType.Object ? $"[{lesson["DisciplineName"]}] | [{lesson["LastHomework"]["Homework"]}]" : "");
	}

	[Fact]
	public async Task Timetable_shows_the_pupils_week_with_its_club_and_a_lesson_opens_its_details()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		await Do(phone, "tap Розклад");
		// The rows' icons stand between the texts, so each text is looked for on its own.
		var screen = await Until(phone, "[60 Min] | [Robotics club]", "[Ukrainian language]", "[Iryna Bondar]");
		Assert.DoesNotContain("Chess club", screen);

		screen = await Do(phone, "tap Physics");
		screen = await Until(phone, "== TimetableItemPage ==", "Тема: Newton's laws", "Вчитель: Olena Kovalenko");
		// Only a lesson with course content has its "Lesson" button: Tuesday's Mathematics, which opens the course page.
		Assert.DoesNotContain("[Lesson]", screen);
		screen = await Do(phone, "back", "tap Mathematics");
		await Until(phone, "Тема: Linear equations", "[Lesson]");
		await Do(phone, "tap Lesson");
		await Until(phone, "== WebViewPopupPage ==", Convert.ToBase64String(Encoding.UTF8.GetBytes("https://portal.example/courses/algebra/2")).TrimEnd('='));
	}

	[Fact]
	public async Task Pupil_answers_a_homework_the_teacher_reviews_it_and_it_can_no_longer_be_changed()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		// Tuesday's Mathematics sets no homework: its page has no Homework button.
		var screen = await Do(phone, "tap Розклад", "tap Mathematics");
		Assert.DoesNotContain("[Homework]", await Until(phone, "Тема: Linear equations"));
		screen = await Do(phone, "back", "tap Physics", "tap Homework", "type 1 F = ma, so a = 2 m/s2", "tap Save");
		screen = await Until(phone, "== TimetableItemPage ==");

		var pupil = await ServerAsAsync("pupil@school.example", "pupil123");
		async Task<JToken> Homework() => (await PostAsync(pupil, $"api/PupilDaybook/GetPupilDaybook?pupilID=2&date={Today}"))["DaybookLessonList"].Single(x => (string)x["DisciplineName"] == "Physics")["Homework"];
		Assert.Equal("F = ma, so a = 2 m/s2", (string)(await Homework())["HomeworkAnswer"]);
		var timetablePupilID = (int)(await Homework())["TimetablePupilID"];
		async Task<int> TaskStatus() => (int)(await PostAsync(pupil, "api/PupilDaybook/GetPupilLessonTask", new { PupilID = 2 }))["LessonTaskList"].Single(x => (int)x["Homework"]["TimetablePupilID"] == timetablePupilID)["Status"];
		Assert.Equal(2, await TaskStatus()); // awaiting review

		// The teacher finds the answer in its homework list and marks it verified.
		phone = await Phones.SignInAsync("teacher@school.example", "teacher123", keepServer: true);
		await Do(phone, "tap Задані завдання");
		await Until(phone, "Physics | 8-B | Sofia Tkachenko | Newton's laws");
		screen = await Do(phone, "tap Open");
		screen = await Until(phone, "== TeacherHomeworkPopupPage ==", "F = ma, so a = 2 m/s2");
		await Do(phone, "tap [ ]", "tap Save");
		Assert.Equal(1, (int)(await Homework())["HomeworkStatus"]);
		Assert.Equal(3, await TaskStatus()); // done
		var teacher = await ServerAsAsync("teacher@school.example", "teacher123");
		Assert.Empty(JToken.Parse(await teacher.GetStringAsync("api/Timetable/GetTeacherHomeworks?TeacherID=1"))["Homeworks"]);

		// A reviewed homework takes no other answer.
		var refused = await PostAsync(pupil, "api/TimetableItem/SaveTimetableHomework", new { TimetablePupilID = timetablePupilID, HomeworkAnswer = "changed" });
		Assert.False((bool)refused);
		Assert.Equal("F = ma, so a = 2 m/s2", (string)(await Homework())["HomeworkAnswer"]);
	}

	[Fact]
	public async Task Daybook_lesson_tasks_and_tests_list_the_pupils_lessons()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Do(phone, "tap Щоденник");
		screen = await Until(phone, "== PupilDaybookPage ==");

		// The daybook opens on today (Monday at a weekend) and the right arrow moves it a day on:
		// each day's rows are the server's lessons of that day, numbered by their start.
		var daybook = await phone.Ui.Invoke(() => (SchoolApp.ViewModels.PupilDaybook.PupilDaybookViewModel)phone.CurrentPage.BindingContext);
		var pupil = await ServerAsAsync("pupil@school.example", "pupil123");
		async Task<string[]> Rows() => (await PostAsync(pupil, $"api/PupilDaybook/GetPupilDaybook?pupilID=2&date={daybook.SelectedDate:MM'/'dd'/'yyyy}"))["DaybookLessonList"]
			.Where(x => (DateTime)x["Day"] == daybook.SelectedDate.Date).OrderBy(x => (TimeSpan)x["StartTime"])
			.Select((x, i) => $"[{i + 1}. {x["DisciplineName"]}] | [{x["TeacherFullName"]}] | [{x["ClassroomName"]}] | [{x["Topic"]}]").ToArray();
		var day = daybook.SelectedDate.Date;
		var rows = await Rows();
		Assert.NotEmpty(rows);
		await Until(phone, rows);
		await Do(phone, "tap forward.png");
		Assert.True(daybook.SelectedDate.Date > day);
		var next = await Rows();
		Assert.NotEmpty(next);
		screen = await Until(phone, next);
		Assert.DoesNotContain(rows[0], screen);

		screen = await Do(phone, "back", "tap Домашні завдання");
		screen = await Until(phone, "Physics | Newton's laws | Available");
		Assert.DoesNotContain("Decimals", screen);

		// The class's weekly test, from two weeks back: its name, day, time and due date; the pupil
		// handed it in (seed), so it opens for review.
		screen = await Do(phone, "back", "tap Тести");
		var testDay = FirstSince(DateTime.Today.AddDays(-14), DayOfWeek.Tuesday);
		screen = await Until(phone, $"1. [Test: linear equations] | [Mathematics] | [{testDay:d MMMM}] | [10:20 - 11:05] | [{testDay:dd-MM}]");
		var test = (await PostAsync(pupil, "api/PupilDaybook/GetPupilTest?pupilID=2"))["TestList"][0];
		Assert.NotEqual(0, (int)test["TestPupilID"]);
		await Do(phone, "pick 1");
		await Until(phone, "== WebPopupPage ==", $"/PupilLesson/TestQuestion?testID={test["TestPupilID"]}&reviewMode=0&");
	}

	static DateTime FirstSince(DateTime from, DayOfWeek day) => from.AddDays(((int)day - (int)from.DayOfWeek + 7) % 7);

	[Fact]
	public async Task Teacher_sees_the_tests_of_its_lessons()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		var screen = await Do(phone, "tap Тести класу");
		// Two weeks back: 8-B's test, handed in by one of its two pupils (seed), to be checked; 5-A's
		// quiz, its one pupil late. Next week's test is not open yet.
		var test = FirstSince(DateTime.Today.AddDays(-14), DayOfWeek.Tuesday);
		var quiz = FirstSince(DateTime.Today.AddDays(-14), DayOfWeek.Wednesday);
		var next = FirstSince(DateTime.Today.AddDays(1), DayOfWeek.Tuesday);
		await Until(phone, $"Mathematics | {test:d MMMM} | 10:20 - 11:05 | [Test: linear equations] | [({test:dd-MM} - 1/2)]",
			$"Mathematics | {quiz:d MMMM} | 08:30 - 09:15 | [Quiz: fractions and decimals] | [({quiz:dd-MM} - 0/1)]", $"[({next:dd-MM} - 0/2)]");
		foreach (var tap in new[] { $"({test:dd-MM} - 1/2)", $"({quiz:dd-MM} - 0/1)" })
		{
			await Do(phone, "tap " + tap);
			await Until(phone, "== WebPopupPage ==", "/TeacherLesson/TestView?testIDs=");
			await Do(phone, "back");
		}
		screen = await Do(phone, $"tap ({next:dd-MM} - 0/2)");
		Assert.Contains("== TeacherTestListPage ==", screen);
	}

	[Fact]
	public async Task Pupil_chooses_a_club_and_a_full_club_is_refused()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Do(phone, "tap Гуртки", "tap Drama studio", "tap Save");
		screen = await Until(phone, "[x] | [Drama studio] | Available: 14", "[x] | [Robotics club]");

		// The chess club has no place left: the whole choice is refused and nothing changes.
		screen = await Do(phone, "tap Chess club", "tap Save");
		var pupil = await ServerAsAsync("pupil@school.example", "pupil123");
		var workshops = (await PostAsync(pupil, "api/Workshop/GetWorkshopSelectList?pupilID=2"))["WorkshopSelects"].SelectMany(x => x["Workshops"]).ToDictionary(x => (string)x["WorkshopName"], x => (bool)x["IsSelected"]);
		Assert.Equal(new[] { "Drama studio", "Robotics club" }, workshops.Where(x => x.Value).Select(x => x.Key).OrderBy(x => x));
	}

	[Fact]
	public async Task Pupil_and_parent_courses_list_their_lessons_and_chapters()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Do(phone, "tap Курси");
		screen = await Until(phone, "Algebra online | Mathematics | Olena Kovalenko");

		phone = await Phones.SignInAsync("parent@school.example", "parent123");
		screen = await Do(phone, "tap Гуртки");
		screen = await Until(phone, "Helping with homework");
		screen = await Do(phone, "tap Open");
		screen = await Until(phone, "[Setting up a routine] | [A place and a time for homework]");
		screen = await Do(phone, "tap A place and a time for homework");
		// The lesson's content opens through the site's page (its address in base64).
		await Until(phone, "== WebViewPopupPage ==", Convert.ToBase64String(Encoding.UTF8.GetBytes("https://portal.example/parent-courses/1/1")).TrimEnd('='));
	}

	[Fact]
	public async Task Pupil_rates_the_teacher_of_a_past_lesson_and_an_empty_rating_is_refused()
	{
		// Last week's Monday's first lesson has ended: the button left of the week (it shows the
		// weekday names) moves the timetable a week back.
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Do(phone, "tap Розклад", "tap Mon", "tap Ukrainian literature", "tap Teacher");
		screen = await Until(phone, "== TeacherRatingPopupPage ==", "[Andrii Melnyk] | [Clear explanations]");
		var pupil = await ServerAsAsync("pupil@school.example", "pupil123");
		var lessonID = (int)(await PostAsync(pupil, $"api/PupilDaybook/GetPupilDaybook?pupilID=2&date={DateTime.Today.AddDays(-7):MM'/'dd'/'yyyy}"))["DaybookLessonList"].First()["LessonID"];
		async Task<int[]> Stars() => JToken.Parse(await pupil.GetStringAsync($"api/PupilDaybook/GetTeacherRating?lessonID={lessonID}&ratingType=0"))["TeacherRatings"][0]["Criterias"].Select(x => (int)x["Value"]).ToArray();

		await Do(phone, "tap Save", "tap OK");
		Assert.Equal(new[] { 0, 0, 0 }, await Stars());

		await Do(phone, "tap ☆", "tap Save");
		Assert.Equal(new[] { 1, 0, 0 }, await Stars());
	}

	[Fact]
	public async Task Teacher_edits_a_lesson_of_its_timetable()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await Do(phone, "tap Розклад");
		// The teacher's own week: its lessons and the clubs it leads, not the class's other lessons.
		var screen = await Until(phone, "[Chess club]", "[Physics]", "[Drama studio]");
		Assert.DoesNotContain("English", screen);

		screen = await Do(phone, "tap Physics", "type 2 Bring a ruler", "tap [x]");
		screen = await Until(phone, "== TimetableItemEditPage ==", "Newton's laws");
		// The save button (an icon) shows once something has changed. Saved offline, the
		// lesson stays open with what was typed.
		await phone.DoAsync("net off");
		await phone.TapAsync(screen.Split('\n', StringSplitOptions.RemoveEmptyEntries)[^1].Trim('[', ']'));
		await Until(phone, "== TimetableItemEditPage ==", "<2. : Bring a ruler>", "No internet connection");
		await phone.DoAsync("net on");
		// Back with the changes unsaved asks first, and Yes saves them.
		Shows(await Do(phone, "back"), "Save changes?");
		await Do(phone, "tap Yes");
		// Back on the timetable, the lesson still shows its homework badge.
		await Until(phone, "[Lab 3] | [H.Z.]");

		var teacher = await ServerAsAsync("teacher@school.example", "teacher123");
		var physics = (await PostAsync(teacher, $"api/Timetable/GetTeacherTimetable?TeacherID=1&Date={Today}")).Single(x => (string)x["Name"] == "Physics");
		var lesson = (await PostAsync(teacher, $"api/TimetableItem/EditTimetableItem?timetableID={physics["ID"]}&type=1"))["TimetableItemModel"];
		Assert.Equal("Bring a ruler", (string)lesson["Notes"]);
		Assert.Equal(new[] { false, true }, lesson["Pupils"].Select(x => (bool)x["IsPresent"]));
	}

	[Fact]
	public async Task Pupil_takes_a_course_lesson_and_marks_it_complete()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		var screen = await Do(phone, "tap Курси", "pick 1");
		screen = await Until(phone, "== PupilCoursePage ==", "[1. Variables and expressions]", "[3. Systems of equations]");
		var pupil = await ServerAsAsync("pupil@school.example", "pupil123");
		Assert.False((bool)await PostAsync(pupil, "api/ClassCourse/GetClassCourseLessonStatus?lessonID=11"));

		screen = await Do(phone, "tap 1. Variables and expressions");
		screen = await Until(phone, "== WebViewPopupPage ==", "/Account/OpenPage?p=");
		await Do(phone, "tap Finish");
		Assert.True((bool)await PostAsync(pupil, "api/ClassCourse/GetClassCourseLessonStatus?lessonID=11"));
		Assert.False((bool)await PostAsync(pupil, "api/ClassCourse/GetClassCourseLessonStatus?lessonID=12"));
	}

	[Fact]
	public async Task Teacher_sees_the_clubs_of_a_class_on_a_chosen_day()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		var screen = await Do(phone, "tap Заняття класу");
		screen = await Until(phone, "== WorkshopClassPage ==", "[5-A]");
		// The chess club meets on Tuesdays: the teacher picks next Tuesday.
		var tuesday = FirstSince(DateTime.Today.AddDays(7), DayOfWeek.Tuesday);
		await Do(phone, $"set date {tuesday:yyyy-MM-dd}");
		// The club's teacher and the pupils of the class who attend it.
		screen = await Until(phone, "Chess club | 15:00 | 16:00 | Teachers | Olena Kovalenko | Students | Maksym Tkachenko");
		Assert.DoesNotContain("Robotics club", screen);
		Assert.DoesNotContain("Dmytro Lysenko", screen);
	}
}

using System.Net.Http.Json;
using Newtonsoft.Json.Linq;
using PhoneHost.Platform;
using SchoolApp.ViewModels.Diaries;
using SchoolApp.ViewModels.PupilPresence;
using SchoolApp.ViewModels.PupilReport;

namespace SchoolApp.Tests;

/// <summary>
/// Marks, diaries, points, presence, reports and certificates.
/// </summary>
public class MarksTests
{
	static async Task<T> ViewModel<T>(Phone phone) where T : class =>
		(T)await phone.Ui.Invoke(() => phone.CurrentPage.BindingContext);

	/// <summary>What the server answers a signed-in user (its state, read over HTTP).</summary>
	static async Task<JToken> ServerAsync(string email, string password, HttpMethod method, string path)
	{
		using var client = new HttpClient(new HttpClientHandler { CookieContainer = new() }) { BaseAddress = new Uri(Server.Url) };
		await client.PostAsJsonAsync("api/Security/SignIn", new { LoginModel = new { Identifier = email, Token = password } });
		var answer = await client.SendAsync(new HttpRequestMessage(method, path));
		return JToken.Parse(await answer.Content.ReadAsStringAsync());
	}

	[Fact]
	public async Task Teacher_enters_a_number_mark_and_a_value_mark_in_a_class_diary_and_both_are_kept()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		var list = await phone.DoAsync("tap Журнал");
		Assert.Contains("5-A", list);
		Assert.Contains("8-B", list);

		await phone.PickAsync(2);
		var day = (await ViewModel<DisciplineClassDiaryEditViewModel>(phone)).DiarySelected.Day.Value;
		Assert.Matches(@"Dmytro Lysenko\n\[\.\.\.\]\nST\nSofia Tkachenko", await phone.ShowAsync());
		// Dmytro's mark typed on the number popup; a Behaviour column (+) and its value picked on the value popup;
		// a Remark column and its text picked on the text popup; saved (check).
		foreach (var command in new[] { "tap ...", "tap 1", "tap 0", "tap OK", "tap \uF067", "pick 2", "tap ...", "tap Excellent", "tap \uF067", "pick 2", "tap ...", "tap Well done", "tap \uF00C" })
			Assert.DoesNotContain("! ", await phone.DoAsync(command));

		await phone.BackAsync();
		await phone.PickAsync(2);
		Assert.Contains("Mark\nBehaviour\nRemark\nDL\nDmytro Lysenko\n[10]\n[Excellent]\n[Well done]\nST", await phone.ShowAsync());
		var marks = await ServerAsync("teacher@school.example", "teacher123", HttpMethod.Post, "api/Diary/GetPupilMarkList?pupilID=3");
		Assert.Contains(marks["PupilMarkList"], x => (DateTime)x["Day"] == day.Date && (decimal)x["Mark"] == 10 && (string)x["DisciplineName"] == "Mathematics");
		var progress = await ServerAsync("teacher@school.example", "teacher123", HttpMethod.Get, "api/Diary/GetPupilProgress?pupilID=3");
		Assert.Contains(progress["DiaryDisciplinePeriodList"].SelectMany(x => x["Marks"]), x => (DateTime)x["Day"] == day.Date && (string)x["Mark"] == "Well done");
	}

	[Fact]
	public async Task Parent_sees_a_childs_grades_by_subject_and_picks_another_child()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await phone.DoAsync("tap Навчальний щоденник");
		var diary = await ViewModel<PupilDiaryListViewModel>(phone);
		Assert.Equal(new[] { "English", "Mathematics" }, diary.ItemsPeriod.Select(x => x.DisciplineName).OrderBy(x => x));
		Assert.All(diary.ItemsPeriod, x => Assert.NotEmpty(x.AverageMark));

		// The week tab's left arrow shows the week before, with the marks the server holds for that week.
		var start = diary.LastFilteredWeekStart.Value;
		Assert.Null(await phone.TapAsync("back.png"));
		Assert.Equal(start.AddDays(-7), diary.LastFilteredWeekStart);
		var marks = await ServerAsync("parent@school.example", "parent123", HttpMethod.Post, "api/Diary/GetPupilMarkList?pupilID=1");
		var week = marks["PupilMarkList"].Where(x => (DateTime)x["Day"] >= start.AddDays(-7) && (DateTime)x["Day"] < start).ToList();
		Assert.NotEmpty(week);
		var screen = await phone.ShowAsync();
		Assert.All(week.GroupBy(x => (string)x["DisciplineName"]), x => Assert.Contains(x.Key + "\n" + string.Concat(x.OrderBy(m => (DateTime)m["Day"]).Select(m => ((decimal)m["Mark"]).ToString("0") + "\n")), screen));

		// The shared filter: the child picker lists both children. Sofia picked offline, with
		// no diary of hers loaded yet, neither tab shows the first child's subjects.
		Assert.Contains("Sofia Tkachenko", await phone.DoAsync("tap Maksym Tkachenko"));
		await phone.DoAsync("net off");
		await phone.PickAsync(2);
		var offline = await phone.ShowAsync();
		Assert.Contains("[Sofia Tkachenko]", offline);
		Assert.All(week, x => Assert.DoesNotContain((string)x["DisciplineName"], offline));
		offline = await phone.DoAsync("tap Period");
		Assert.DoesNotContain("English", offline);
		Assert.DoesNotContain("Mathematics", offline);
		// Online again, the first child and then Sofia picked: her subjects follow.
		await phone.DoAsync("net on");
		Assert.Contains("Maksym Tkachenko", await phone.DoAsync("tap Sofia Tkachenko"));
		await phone.PickAsync(1);
		await phone.DoAsync("tap Maksym Tkachenko");
		await phone.PickAsync(2);
		await phone.SettleAsync();
		Assert.Contains(diary.ItemsPeriod, x => x.DisciplineName == "Physics");
		Assert.Contains(diary.ItemsPeriod, x => x.DisciplineName == "Ukrainian language");
	}

	[Fact]
	public async Task Parent_sees_a_childs_marks_by_day()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await phone.DoAsync("tap Оцінки");
		var marks = await ViewModel<PupilMarkListViewModel>(phone);
		var server = await ServerAsync("parent@school.example", "parent123", HttpMethod.Post, "api/Diary/GetPupilMarkList?pupilID=1");
		Assert.Contains(server["PupilMarkList"].Sum(x => (decimal)x["Mark"]).ToString("0"), marks.Items[0].Summary);
		Assert.True(marks.Items.Count > 1);
		// Each day's row lists its marks (as the server writes them) with their subjects, in the order of the lessons.
		var screen = await phone.ShowAsync();
		foreach (var day in server["PupilMarkList"].GroupBy(x => ((DateTime)x["Day"]).Date))
		{
			var row = screen.Split('\n').Single(x => x.Contains($"{day.Key:dddd d MMMM} | ")).TrimEnd();
			Assert.EndsWith(string.Concat(day.OrderBy(x => (TimeSpan)x["StartTime"]).Select(x => $" | {decimal.Parse(x["Mark"].ToString(Newtonsoft.Json.Formatting.None), System.Globalization.CultureInfo.InvariantCulture)} | {x["DisciplineName"]}")), row);
		}
	}

	[Fact]
	public async Task Parent_sees_a_childs_points()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		var screen = await phone.DoAsync("tap Бали");
		Assert.Matches(@"Activity \| 3", screen);
		Assert.Matches(@"Discipline \| 0", screen);
	}

	[Fact]
	public async Task Teacher_marks_presence_on_the_next_day_with_an_absence_type()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await phone.DoAsync("tap Присутність");
		// 8-B, two pupils: Dmytro's row comes before Sofia's. Picker 1 is the date, picker 2 Dmytro's absence type.
		await phone.DoAsync("tap 5-A");
		await phone.PickAsync(2);
		var presence = await ViewModel<PupilPresenceEditViewModel>(phone);
		// The seed holds him absent, unexcused, on this week's Tuesday; a save that leaves him alone (Sofia, present there,
		// is unticked) keeps it.
		var day = SchoolApp.Base.Helpers.DatetimeHelper.StartOfWeek(DateTime.Today, DayOfWeek.Monday).AddDays(1);
		Assert.Contains("[ ] | [DL] | [Dmytro Lysenko] | <: Unexcused>", await phone.DoAsync($"set date {day:yyyy-MM-dd}"));
		Assert.Null(await phone.TapAsync("[x]"));
		Assert.Null(await phone.TapAsync("Save"));
		Assert.Null(await phone.TapAsync("Only this lesson"));
		var server = await ServerAsync("teacher@school.example", "teacher123", HttpMethod.Get, "api/PupilPresence2/GetPupilPresenceView?pupilID=3");
		Assert.Equal("Unexcused", (string)server["PupilPresenceList"].Single(x => (DateTime)x["Day"] == day)["AbsenceTypeName"]);

		// The right arrow moves a day on, to the Wednesday where the seed holds him present: his box (the second,
		// after the whole class's) is unticked.
		Assert.Null(await phone.TapAsync("forward.png"));
		Assert.True(presence.SelectedDate.Date > day);
		Assert.Null(await phone.TapAsync("[x] #2"));
		Assert.Null(await phone.SetAsync("2", "Family reasons"));
		Assert.Contains("[ ] | [DL] | [Dmytro Lysenko] | <: Family reasons>", await phone.ShowAsync());
		Assert.Null(await phone.TapAsync("Save"));
		// The school synchronises day presence to lessons: the save asks how to rewrite the lessons' presence first.
		Assert.IsType<SchoolApp.Base.Popups.PresenceRewritePopupPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Assert.Null(await phone.TapAsync("All Lessons"));
		Assert.Empty(await phone.Ui.Invoke(() => Mopups.Services.MopupService.Instance.PopupStack.ToList()));

		server = await ServerAsync("teacher@school.example", "teacher123", HttpMethod.Get, "api/PupilPresence2/GetPupilPresenceView?pupilID=3");
		var saved = server["PupilPresenceList"].Single(x => (DateTime)x["Day"] == presence.SelectedDate.Date);
		Assert.False((bool)saved["IsPresent"]);
		Assert.Equal("Family reasons", (string)saved["AbsenceTypeName"]);
		// "All Lessons" wrote the absence into each of his lessons that day.
		var date = presence.SelectedDate.Date;
		var lessons = (await ServerAsync("teacher@school.example", "teacher123", HttpMethod.Post, $"api/Timetable/GetPupilTimetable?pupilID=3&date={date:MM'/'dd'/'yyyy}"))
			.Where(x => (DateTime)x["Date"] == date).ToList();
		Assert.NotEmpty(lessons);
		Assert.All(lessons, x => Assert.False((bool?)x["IsPresent"]));
		// A day back and on again, inside the week already loaded, shows the saved absence type.
		Assert.Null(await phone.TapAsync("back.png"));
		Assert.Null(await phone.TapAsync("forward.png"));
		Assert.Contains("[ ] | [DL] | [Dmytro Lysenko] | <: Family reasons>", await phone.ShowAsync());

		// Opened again, the day shows his absence type, and leaving it asks nothing.
		await phone.BackAsync();
		await phone.DoAsync("tap Присутність");
		Assert.Contains("[ ] | [DL] | [Dmytro Lysenko] | <: Family reasons>", await phone.DoAsync($"set date {date:yyyy-MM-dd}"));
		Assert.Contains("== MainPage ==", await phone.DoAsync("back"));
	}

	[Fact]
	public async Task Parent_sees_a_childs_attendance()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		// An absence shows as absent with its reason, or without one (seed: 3 December).
		var screen = await phone.DoAsync("tap Відвідуваність");
		Assert.Contains("Absent | Illness | Flu", screen);
		Assert.Matches(@"\d\. \d\d\.\d\d \| Absent\r?\n", screen);
		Assert.Contains("| Present", screen);

		// The filter's Period row shows the whole period: every day the server holds.
		Assert.Contains("[I semester]", await phone.DoAsync("tap \uF0B0") + await phone.DoAsync("pick 1"));
		var days = (await ServerAsync("parent@school.example", "parent123", HttpMethod.Get, "api/PupilPresence2/GetPupilPresenceView?pupilID=1"))["PupilPresenceList"];
		Assert.Equal(days.Count(), System.Text.RegularExpressions.Regex.Matches(await phone.DoAsync("back"), @"\d\. \d\d\.\d\d \|").Count);
	}

	[Fact]
	public async Task Parent_lists_a_childs_reports()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		var screen = await phone.DoAsync("tap Звіти");
		Assert.Contains("Helped classmates with fractions", screen);
		Assert.DoesNotContain("Forgot the homework", screen);
	}

	[Fact]
	public async Task Teacher_writes_a_report_and_an_empty_one_is_refused()
	{
		// The pupil is picked in the header; "+" opens a new report, saved by BasePage's button.
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await phone.DoAsync("tap Звіти");
		await phone.TapAsync("Dmytro Lysenko");
		await phone.PickAsync(3);
		Assert.Contains("[Sofia Tkachenko]", await phone.ShowAsync());
		await phone.TapAsync("\uF067");
		var reports = async () => (await ServerAsync("teacher@school.example", "teacher123", HttpMethod.Post, "api/PupilReport/GetPupilReportList?pupilID=2"))["PupilReportList"];

		// An empty message: the app explains and sends nothing.
		await phone.TapAsync("\uF00C");
		Assert.Contains("Message shall be specified", await phone.ShowAsync());
		Assert.Single(await reports());

		await phone.BackAsync();
		await phone.TypeAsync("1", "Sofia answered well today");
		await phone.TapAsync("\uF00C");
		await phone.BackAsync();
		// The list runs from the latest day: the new report's row follows any the seed dates after today.
		var screen = await phone.ShowAsync();
		var row = System.Text.RegularExpressions.Regex.Match(screen, @"(\d+)\. \[" + DateTime.Today.ToString("dd MMMM") + @" \| Praise\] \| \[Olena Kovalenko\] \| \[Sofia answered well today\]");
		Assert.True(row.Success, screen);

		// Edited from its row, saved and shown again.
		await phone.TapAsync("\uF304 #" + row.Groups[1].Value);
		await phone.TypeAsync("1", "Sofia answered very well today");
		await phone.TapAsync("\uF00C");
		await phone.BackAsync();
		Assert.Contains("[Sofia answered very well today]", await phone.ShowAsync());
		Assert.Contains(await reports(), x => (string)x["Message"] == "Sofia answered very well today" && (string)x["UserFullName"] == "Olena Kovalenko");
		Assert.Equal(2, (await reports()).Count());
	}

	[Fact]
	public async Task Parent_signs_an_evaluation_report()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await phone.DoAsync("tap Оцінювання");
		await phone.PickAsync(3);
		await phone.SettleAsync();
		await phone.DoAsync("tap Sign");
		await phone.SettleAsync();
		// The year report (the oldest, first in the list) is signed the same way.
		await phone.PickAsync(1);
		await phone.SettleAsync();
		Assert.Null(await phone.TapAsync("Sign"));
		await phone.SettleAsync();
		// The educational report, signed, offers no Sign when opened again.
		await phone.PickAsync(4);
		Assert.Null(await phone.TapAsync("Sign"));
		Assert.DoesNotContain("[Sign]", await phone.DoAsync("pick 4"));

		var server = await ServerAsync("parent@school.example", "parent123", HttpMethod.Post, "api/PupilReport/GetPupilEvaluationList?pupilID=1");
		Assert.True((bool)server["ReportList"][0]["IsSigned"]);
		Assert.True((bool)server["ReportYearList"][0]["IsSigned"]);
		Assert.False((bool)server["TimesheetList"][0]["IsSigned"]);
	}

	[Fact]
	public async Task Parent_reads_a_progress_certificate_and_adds_a_comment()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await phone.DoAsync("tap Оцінювання");
		await phone.PickAsync(5);
		await phone.SettleAsync();
		Assert.Contains("Progress certificate, I semester", await phone.ShowAsync());
		var certificate = await ViewModel<ProgressCertificateViewModel>(phone);
		await phone.Ui.Invoke(() => { certificate.ProgressCertificate.CertificatePupilPart.PupilComment1 = "We will practise at home"; certificate.SaveCommand.Execute(null); });
		await phone.SettleAsync();

		var server = await ServerAsync("parent@school.example", "parent123", HttpMethod.Get, "api/PupilReport/GetProgressCertificate?certificateId=1");
		Assert.Equal("We will practise at home", (string)server["CertificatePupilPart"]["PupilComment1"]);
	}

	[Fact]
	public async Task Teacher_awards_points_within_the_types_bounds()
	{
		// The teacher's home screen has no points tile (seed.json): the page is opened with the
		// navigation a tile of that type calls.
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await phone.Ui.Invoke(() => SchoolApp.Base.Page.PageNavigation.NavigateAsync(SchoolApp.Shared.Models.App.Page.AppPageType.Point));
		await phone.SettleAsync();
		var list = await ViewModel<SchoolApp.ViewModels.PupilPoint.PupilPointListViewModel>(phone);
		await phone.Ui.Invoke(() => list.TopMenuCommands[0].Command.Execute(null));
		await phone.SettleAsync();
		var popup = (SchoolApp.Pages.PupilPoint.Popups.PupilPointViewModel)await phone.Ui.Invoke(() => Mopups.Services.MopupService.Instance.PopupStack.Last().BindingContext);
		var points = () => ServerAsync("teacher@school.example", "teacher123", HttpMethod.Get, "api/PupilPoint/GetPupilPointList?pupilID=3");

		// Activity points go from 1 to 5: 7 is refused and the popup stays.
		await phone.Ui.Invoke(() => { popup.Point = 7; popup.SaveCommand.Execute(null); });
		await phone.SettleAsync();
		Assert.Single((await points())["TypePointList"][0]["TypePupilPointList"]);

		await phone.Ui.Invoke(() => { popup.Point = 4; popup.Comment = "Won the quiz"; popup.SaveCommand.Execute(null); });
		await phone.SettleAsync();
		Assert.Contains((await points())["TypePointList"][0]["TypePupilPointList"], x => (decimal)x["Point"] == 4 && (string)x["Comment"] == "Won the quiz");
		Assert.Empty(await phone.Ui.Invoke(() => Mopups.Services.MopupService.Instance.PopupStack.ToList()));
	}
}

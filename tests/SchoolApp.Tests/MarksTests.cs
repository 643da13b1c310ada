using System.Net.Http.Json;
using Newtonsoft.Json.Linq;
using PhoneHost.Platform;
using SchoolApp.ViewModels.Diaries;
using SchoolApp.ViewModels.PupilPresence;
using SchoolApp.ViewModels.PupilReport;

namespace SchoolApp.Tests;

/// <summary>
/// Marks, diaries, points, presence, reports and certificates (issue 6, jobs 43-55).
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
	public async Task Teacher_opens_a_class_diary_and_enters_a_mark()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		var list = await phone.DoAsync("tap Журнал");
		Assert.Contains("5-A", list);
		Assert.Contains("8-B", list);

		await phone.PickAsync(2);
		await phone.SettleAsync();
		var diary = await ViewModel<DisciplineClassDiaryEditViewModel>(phone);
		Assert.Equal(new[] { "Dmytro Lysenko", "Sofia Tkachenko" }, diary.FilteredItems.Select(x => x.FullName));
		var day = diary.DiarySelected.Day.Value;
		await phone.Ui.Invoke(() => diary.UpdateMark(2, 1, 11, null, null));
		await phone.Ui.Invoke(() => diary.SaveCommand.Execute(null));
		await phone.SettleAsync();

		Assert.False(diary.IsSaveEnabled);
		var marks = await ServerAsync("parent@school.example", "parent123", HttpMethod.Post, "api/Diary/GetPupilMarkList?pupilID=2");
		Assert.Contains(marks["PupilMarkList"], x => (DateTime)x["Day"] == day.Date && (decimal)x["Mark"] == 11 && (string)x["DisciplineName"] == "Mathematics");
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
		Assert.All(week, x => Assert.Contains((string)x["DisciplineName"] + "\n" + ((decimal)x["Mark"]).ToString("0") + "\n", screen));

		// The shared filter: the child picker lists both children; the other one's subjects follow.
		Assert.Contains("Sofia Tkachenko", await phone.DoAsync("tap Maksym Tkachenko"));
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
		var presence = await ViewModel<PupilPresenceEditViewModel>(phone);
		var day = presence.SelectedDate.Date;
		// The right arrow moves a day on; picker 1 is the date, picker 2 Maksym's absence type.
		Assert.Null(await phone.TapAsync("forward.png"));
		Assert.True(presence.SelectedDate.Date > day);
		Assert.Null(await phone.SetAsync("2", "Family reasons"));
		Assert.Contains("[Maksym Tkachenko] | <: Family reasons>", await phone.ShowAsync());
		Assert.Null(await phone.TapAsync("Save"));

		var server = await ServerAsync("parent@school.example", "parent123", HttpMethod.Get, "api/PupilPresence2/GetPupilPresenceView?pupilID=1");
		var saved = server["PupilPresenceList"].Single(x => (DateTime)x["Day"] == presence.SelectedDate.Date);
		Assert.False((bool)saved["IsPresent"]);
		Assert.Equal("Family reasons", (string)saved["AbsenceTypeName"]);
	}

	[Fact]
	public async Task Parent_sees_a_childs_attendance()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		Assert.Contains("Illness | Flu", await phone.DoAsync("tap Відвідуваність"));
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
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await phone.DoAsync("tap Звіти");
		var list = await ViewModel<PupilReportListViewModel>(phone);
		await phone.Ui.Invoke(() => list.TopMenuCommands[0].Command.Execute(null));
		await phone.SettleAsync();
		var report = await ViewModel<PupilReportViewModel>(phone);
		var reports = () => ServerAsync("teacher@school.example", "teacher123", HttpMethod.Post, "api/PupilReport/GetPupilReportList?pupilID=3");

		// An empty message: the app explains and sends nothing.
		await phone.Ui.Invoke(() => report.SaveCommand.Execute(null));
		await phone.SettleAsync();
		Assert.Contains("Message shall be specified", await phone.ShowAsync());
		Assert.Empty((await reports())["PupilReportList"]);

		await phone.BackAsync();
		await phone.TypeAsync("1", "Dmytro answered well today");
		await phone.Ui.Invoke(() => report.SaveCommand.Execute(null));
		await phone.SettleAsync();
		Assert.Contains((await reports())["PupilReportList"], x => (string)x["Message"] == "Dmytro answered well today" && (string)x["UserFullName"] == "Olena Kovalenko");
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

		var server = await ServerAsync("parent@school.example", "parent123", HttpMethod.Post, "api/PupilReport/GetPupilEvaluationList?pupilID=1");
		Assert.True((bool)server["ReportList"][0]["IsSigned"]);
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

using System.Net.Http.Json;
using PhoneHost.Platform;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Pages;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.Connection;
using SchoolApp.Synchronization;

namespace SchoolApp.Tests;

/// <summary>The account jobs, from the app's start on the phone against the server stand-in.</summary>
public class AccountTests
{
	/// <summary>
	/// The server is started before the phone, as in every test here that starts a phone, so the
	/// phone comes up against a running server.
	/// </summary>
	static async Task<Phone> StartAsync()
	{
		await Server.StartAsync();
		return await Phones.StartAsync(online: true);
	}

	/// <summary>
	/// Runs the lines in order and returns only the screen after the last one; with no lines it
	/// returns the empty string.
	/// </summary>
	static async Task<string> Do(Phone phone, params string[] lines)
	{
		var screen = "";
		foreach (var line in lines)
			screen = await phone.DoAsync(line);
		return screen;
	}

	/// <summary>
	/// The current page is read through phone.Ui.Invoke rather than directly from the test's
	/// thread.
	/// </summary>
	static Task<Page> Current(Phone phone) => phone.Ui.Invoke(() => phone.CurrentPage);

	/// <summary>
	/// Checks an account at the server directly, apart from the phone, by finding "Success":true in
	/// the raw JSON text; any other answer counts as false.
	/// </summary>
	static async Task<bool> SignInWorks(string email, string password)
	{
		using var http = new HttpClient();
		var answer = await http.PostAsJsonAsync(Server.Url + "/api/Security/SignIn", new { LoginModel = new { Identifier = email, Token = password } });
		return (await answer.Content.ReadAsStringAsync()).Contains("\"Success\":true");
	}

	[Fact]
	public async Task Sign_in_with_e_mail_and_password_opens_the_users_main_page()
	{
		var phone = await StartAsync();
		// Field 1 is the e-mail and field 2 the password, and "[ ]" ticks the agreement box,
		// without which sign-in is refused (see the next test).
		var screen = await Do(phone, "tap Log in", "type 1 teacher@school.example", "type 2 teacher123", "tap [ ]", "tap Увійти");

		Assert.IsType<MainPage>(await Current(phone));
		Assert.Equal("teacher@school.example", AccountManager.Instance.CurrentUser.Email);
		Assert.Contains("[Журнал]", screen);
	}

	[Fact]
	public async Task Sign_in_refuses_an_empty_field_an_unaccepted_policy_and_a_wrong_password()
	{
		var phone = await StartAsync();
		// Only the password is typed, so the e-mail check is the first to fail; each later step
		// adds one missing piece so the next refusal shows.
		await Do(phone, "tap Log in", "type 2 parent123");
		Assert.Contains("Enter your email", await Do(phone, "tap Увійти"));

		await Do(phone, "tap ОК", "type 1 parent@school.example");
		Assert.Contains("license agreement", await Do(phone, "tap Увійти"));

		await Do(phone, "tap ОК", "type 2 wrong", "tap [ ]");
		Assert.Contains("The e-mail or the password is incorrect.", await Do(phone, "tap Увійти"));
		Assert.IsNotType<MainPage>(await Current(phone));

		// A server that can't be reached is a failure, not an empty answer.
		Server.Stop();
		// With the server stopped, the same sign-in must show "Not OK" instead of the
		// wrong-password message.
		Assert.Contains("Not OK", await Do(phone, "tap ОК", "type 2 parent123", "tap Увійти"));
	}

	[Fact]
	public async Task Sign_in_with_Google_joins_the_account_with_the_same_e_mail()
	{
		var phone = await StartAsync();
		await Do(phone, "tap Sign in with Google", "type 1 parent@school.example", "tap OK");

		Assert.IsType<MainPage>(await Current(phone));
		Assert.Equal("parent@school.example", AccountManager.Instance.CurrentUser.Email);
		// Device.Opened records the addresses the app opened, here the server's Google sign-in
		// address.
		Assert.Contains("https://app.example/api/Auth/Google", phone.Device.Opened);
	}

	[Fact]
	public async Task Sign_in_with_Google_without_an_account_at_the_school_stays_on_the_loading_page()
	{
		var phone = await StartAsync();
		await Do(phone, "tap Sign in with Google", "type 1 stranger@mail.example", "tap OK");

		Assert.IsNotType<MainPage>(await Current(phone));
		Assert.False(AccountManager.Instance.IsAuthenticated);
	}

	[Fact]
	public async Task Register_with_a_code_creates_an_account_that_signs_in()
	{
		var phone = await StartAsync();
		await Do(phone, "tap Log in", "tap Створити нового користувача",
			"type 1 PUP-2001", "type 2 maksym@school.example", "type 3 maksym123", "tap [ ]", "tap Creation");

		Assert.IsType<MainPage>(await Current(phone));
		Assert.True(await SignInWorks("maksym@school.example", "maksym123"));
	}

	[Fact]
	public async Task Register_refuses_a_used_or_unknown_code()
	{
		var phone = await StartAsync();
		await Do(phone, "tap Log in", "tap Створити нового користувача",
			"type 2 someone@school.example", "type 3 secret1", "tap [ ]");

		// Both codes go into the same filled-in form: each must bring up a dialog containing "--",
		// closed with ОК, and leave the phone off the main page.
		foreach (var code in new[] { "PUP-2002", "NO-SUCH" })
		{
			var screen = await Do(phone, "type 1 " + code, "tap Creation");
			Assert.Contains("--", screen);
			await Do(phone, "tap ОК");
			Assert.IsNotType<MainPage>(await Current(phone));
		}
		// Neither attempt may have created the account.
		Assert.False(await SignInWorks("someone@school.example", "secret1"));
	}

	[Fact]
	public async Task Forgot_password_confirms_the_reset_mail()
	{
		var phone = await StartAsync();
		var screen = await Do(phone, "tap Log in", "tap Забули пароль?", "type 1 pupil@school.example", "tap Reset");

		Assert.Contains("Check the email to reset the password!", screen);
	}

	[Fact]
	public async Task Choosing_a_school_shows_the_sign_in_choices_when_the_build_is_not_branded()
	{
		// Both settings are static and shared by all tests, so they are set before the phone
		// starts and restored in finally even if an assert fails.
		SchoolHelper.IsBranded = false;
		var school = SchoolHelper.SchoolId;
		SchoolHelper.SchoolId = null;
		try
		{
			var phone = await StartAsync();
			var screen = await Do(phone, "show");
			Assert.DoesNotContain("[Log in]", screen);

			screen = await Do(phone, "tap Select school", "tap Lyceum No. 37");
			Assert.Contains("[Log in]", screen);
			Assert.Equal(37, SchoolHelper.SchoolId);
		}
		finally
		{
			SchoolHelper.IsBranded = true;
			SchoolHelper.SchoolId = school;
		}
	}

	[Fact]
	public async Task Retry_after_the_connection_comes_back_leaves_the_connection_page()
	{
		await Server.StartAsync();
		// Started offline, the phone must open on the connection page; "net on" then "Update"
		// retries.
		var phone = await Phones.StartAsync(online: false);
		Assert.IsType<InternetConnectionPage>(await Current(phone));

		await Do(phone, "net on", "tap Update");

		Assert.IsType<LoadingPage>(await Current(phone));
		Assert.Contains("[Log in]", await Do(phone, "show"));
	}

	[Fact]
	public async Task A_request_the_server_refuses_reports_the_refusal_after_its_retry()
	{
		await Phones.SignInAsync("parent@school.example", "parent123");
		// A get is tried twice; the second try is a new copy of the request, sent to the server too.
		var result = await ServiceHelper.GetService<IRestServiceClient>().Get<SchoolApp.Shared.Models.SchoolDataModel>("api/App/GetSchoolData", new { schoolID = 999 }, ConnectionMissingAction.ConnectionMessage);

		// Only school 999 is asked for, and the refusal must come back as NotFound, not as a
		// missing connection.
		Assert.Equal(System.Net.HttpStatusCode.NotFound, result.Response.StatusCode);
	}

	[Fact]
	public async Task A_request_the_server_does_not_answer_reports_a_timeout()
	{
		await Phones.SignInAsync("parent@school.example", "parent123");
		Server.Stop();
		// The port takes the connection and the request, and nothing answers.
		var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, Server.Port);
		silent.Start();
		try
		{
			// The server was stopped and the silent listener holds its port, so the request
			// connects but never gets an answer.
			var result = await ServiceHelper.GetService<IRestServiceClient>().Get<SchoolApp.Shared.Models.SchoolDataModel>("api/App/GetSchoolData", new { schoolID = 1 }, ConnectionMissingAction.ConnectionMessage, false, 0);

			// Silence must be reported as RequestTimeout.
			Assert.Equal(System.Net.HttpStatusCode.RequestTimeout, result.Response.StatusCode);
		}
		finally
		{
			// Stopped in finally so the port is freed for the next test's server.
			silent.Stop();
		}
	}

	[Fact]
	public async Task Sign_out_returns_to_the_loading_page()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await Do(phone, "tap Профіль", "tap Exit");

		Assert.IsType<LoadingPage>(await Current(phone));
		Assert.False(AccountManager.Instance.IsAuthenticated);
	}

	[Fact]
	public async Task Deactivate_deletes_the_account_at_the_school()
	{
		var phone = await Phones.SignInAsync("pupil@school.example", "pupil123");
		// The first Delete is on the profile, the second one confirms.
		await Do(phone, "tap Профіль", "tap Delete", "tap Delete");

		Assert.IsType<LoadingPage>(await Current(phone));
		Assert.False(await SignInWorks("pupil@school.example", "pupil123"));
	}

	[Fact]
	public async Task Switching_location_signs_in_again_at_the_chosen_location()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		// "pick 2" chooses the second location, and opening the profile again shows its name.
		var screen = await Do(phone, "tap Профіль", "tap Select location", "pick 2", "tap Профіль");

		Assert.Equal(2, AccountManager.Instance.CurrentUser.LocationID);
		Assert.Contains("Primary school building", screen);
	}

	[Fact]
	public async Task Linking_an_account_by_its_code_and_switching_to_it()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await Do(phone, "tap Профіль", "tap Connected users", "tap Use code", "type 1 LINK-OT1", "tap Connect");
		var screen = await Do(phone, "tap Connected users");
		Assert.Contains("Oksana Tkachenko", screen);
		Assert.Contains("Sofia Tkachenko", screen);

		// The same code a second time is refused with "already connected".
		Assert.Contains("already connected", await Do(phone, "tap Use code", "type 1 LINK-OT1", "tap Connect"));

		// Tapping the linked user switches the session to that account's e-mail.
		await Do(phone, "tap Oksana Tkachenko");
		Assert.Equal("parent@school.example", AccountManager.Instance.CurrentUser.Email);
		Assert.IsType<MainPage>(await Current(phone));
	}

	[Fact]
	public async Task A_new_start_restores_the_saved_sign_in_and_signs_in_again_at_a_restarted_server()
	{
		await Server.StartAsync();
		// Both phone starts share this folder, so the second start finds what the first one saved.
		var data = Directory.CreateTempSubdirectory("schoolapp-phone-").FullName;
		var phone = await Phones.StartAsync(true, data);
		await Do(phone, "tap Log in", "type 1 parent@school.example", "type 2 parent123", "tap [ ]", "tap Увійти");
		Assert.IsType<MainPage>(await Current(phone));

		// The server is started again before the second phone, so the restored session must sign
		// in anew.
		await Server.StartAsync();
		var again = await Phones.StartAsync(true, data);

		Assert.IsType<MainPage>(await Current(again));
		Assert.Equal("parent@school.example", AccountManager.Instance.CurrentUser.Email);
		// The news badge shows once the notification numbers have loaded.
		var screen = "";
		// Polls up to 50 times, 100 ms apart (about 5 s), until the badge number appears; screen
		// keeps the last view shown, for the assert below.
		for (var i = 0; i < 50 && !System.Text.RegularExpressions.Regex.IsMatch(screen = await Do(again, "show"), @"\[Новини\]\n\[\d+\]"); i++)
			await Task.Delay(100);
		Assert.Matches(@"\[Новини\]\n\[\d+\]", screen);
	}
}

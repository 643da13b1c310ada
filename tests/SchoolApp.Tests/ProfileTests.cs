using System.Net.Http.Json;
using Microsoft.Maui.Storage;
using Newtonsoft.Json.Linq;
using PhoneHost.Platform;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Synchronization;

namespace SchoolApp.Tests;

/// <summary>Profile, settings, anonymous messages and the home page's widgets.</summary>
public class ProfileTests
{
	const string Parent = "parent@school.example", ParentPassword = "parent123";

	/// <summary>Signs in as the parent and opens the Profile tab.</summary>
	static async Task<Phone> ProfileAsync(string email = Parent, string password = ParentPassword)
	{
		var phone = await Phones.SignInAsync(email, password);
		Assert.Null(await phone.TapAsync("Профіль"));
		return phone;
	}

	/// <summary>Signs in to the server stand-in over HTTP and asks it one thing (GET, or POST when a body is given).</summary>
	static async Task<JToken> AskAsync(string email, string password, string path, object body = null)
	{
		using var client = new HttpClient(new HttpClientHandler { CookieContainer = new System.Net.CookieContainer() }) { BaseAddress = new Uri(Server.Url) };
		var signIn = await client.PostAsJsonAsync("api/Security/SignIn", new { LoginModel = new { Identifier = email, Token = password } });
		Assert.True((bool)JToken.Parse(await signIn.Content.ReadAsStringAsync())["Result"]["Success"], "sign-in of " + email);
		var answer = body == null ? await client.GetAsync(path) : await client.PostAsJsonAsync(path, body);
		return JToken.Parse(await answer.Content.ReadAsStringAsync());
	}

	/// <summary>Asserts the screen shows each text (the screen is the message when one is missing).</summary>
	static void Shows(string screen, params string[] texts)
	{
		foreach (var text in texts)
			Assert.True(screen.Contains(text), "missing " + text + " on\n" + screen);
	}

	[Fact]
	public async Task Profile_shows_the_parents_children_and_the_teachers_own_data()
	{
		var phone = await ProfileAsync();
		var screen = await phone.ShowAsync();
		Shows(screen, "Oksana Tkachenko", "parent@school.example", "[Maksym Tkachenko]", "[Sofia Tkachenko]");

		phone = await ProfileAsync("teacher@school.example", "teacher123");
		screen = await phone.ShowAsync();
		Shows(screen, "Olena Kovalenko", "Mathematics, Physics");
		Assert.DoesNotContain("Maksym Tkachenko", screen);
	}

	[Fact]
	public async Task Change_password_saves_it_on_the_server_and_refuses_a_mismatch()
	{
		var phone = await ProfileAsync();
		Assert.Null(await phone.TapAsync("Change password"));
		// Both fields are required.
		Assert.Null(await phone.TapAsync("Save"));
		Shows(await phone.ShowAsync(), "UserChangePasswordPage", "[ОК]");
		Assert.Null(await phone.BackAsync());

		Assert.Null(await phone.TypeAsync("1", "new-secret"));
		Assert.Null(await phone.TypeAsync("2", "other-secret"));
		Assert.Null(await phone.TapAsync("Save"));
		// A mismatch stays on the page with an alert, and the server keeps the old password.
		Shows(await phone.ShowAsync(), "The password and its confirmation do not match");
		Assert.Null(await phone.BackAsync());
		await AskAsync(Parent, ParentPassword, "api/Init/Availability");

		Assert.Null(await phone.TypeAsync("2", "new-secret"));
		Assert.Null(await phone.TapAsync("Save"));
		Assert.DoesNotContain("UserChangePasswordPage", await phone.ShowAsync());
		Assert.Equal("new-secret", AccountManager.Instance.CurrentUserAuthentication.Token);
		await AskAsync(Parent, "new-secret", "api/Init/Availability");
	}

	[Fact]
	public async Task Language_is_kept_on_the_phone_for_the_next_start()
	{
		var phone = await ProfileAsync();
		Assert.Null(await phone.TapAsync("English"));
		Assert.Null(await phone.PickAsync(2));
		Shows(await phone.ShowAsync(), "[Українська]");
		Assert.Equal("uk", Preferences.Default.Get(AccountManager.LOCALE_KEY, ""));
		Assert.Contains(Acr.UserDialogs.UserDialogs.Requests, x => x.Message == null && x.Title.Contains("next time you open"));
	}

	[Fact]
	public async Task Time_zone_is_chosen_from_the_list_and_kept_for_the_next_start()
	{
		var phone = await ProfileAsync();
		// A first start writes the default, the school's bell schedule.
		Assert.Null(await phone.TapAsync("Bell schedule"));
		var list = await phone.ShowAsync();
		var row = list.Split('\n').First(x => x.Contains("Kyiv")).Trim().Split('.')[0];
		Assert.Null(await phone.PickAsync(int.Parse(row)));
		Shows(await phone.ShowAsync(), "[GMT+02:00]");

		var again = await Phones.StartAsync(true, Path.GetDirectoryName(phone.Device.AppDataDirectory));
		Assert.Null(await again.TapAsync("Профіль"));
		Shows(await again.ShowAsync(), "[GMT+02:00]");
	}

	[Fact]
	public async Task Notification_choices_are_saved_on_the_server()
	{
		var phone = await ProfileAsync();
		Assert.Null(await phone.TapAsync("Notice Change"));
		// The first box is the news (1), the last one the e-mail copies.
		var boxes = await phone.Ui.Invoke(() => new Screen(phone.CurrentPage).Items.Where(x => x.Element is CheckBox).Select(x => x.Element).ToList());
		await phone.Ui.Invoke(() => { Screen.Tap(boxes.First()); Screen.Tap(boxes.Last()); });
		Assert.Null(await phone.TapAsync("Save"));

		var user = await AskAsync(Parent, ParentPassword, "api/User/GetUserData", new { });
		Assert.DoesNotContain(1, user["Notifications"].Values<int>());
		Assert.Contains(0, user["Notifications"].Values<int>());
		Assert.False((bool)user["SendEmail"]);
	}

	[Fact]
	public async Task Notification_history_lists_the_users_phone_notifications()
	{
		var phone = await ProfileAsync();
		Assert.Null(await phone.TapAsync("Newsfeed archive"));
		var screen = await phone.ShowAsync();
		Shows(screen, "NotificationMessagesPage", "Maksym got 11 in Mathematics", "The winter concert is on 22 December");
		Assert.DoesNotContain("read chapter 4", screen);
	}

	[Fact]
	public async Task Notification_history_comes_20_at_a_time()
	{
		var phone = await ProfileAsync("teacher@school.example", "teacher123");
		Assert.Null(await phone.TapAsync("Newsfeed archive"));
		var model = (SchoolApp.ViewModels.Users.NotificationMessagesViewModel)(await phone.Ui.Invoke(() => phone.CurrentPage)).BindingContext;
		Assert.Equal(20, model.Messages.Count);
		Assert.True(model.HasMoreMessages);
		Assert.DoesNotContain(model.Messages, x => x.Message == "Lesson 2 moved");

		// Scrolling to the top (a second after the list came) asks for the ones before the oldest shown.
		await Task.Delay(1000);
		Assert.Null(await phone.ScrollAsync("top"));
		Assert.Equal(22, model.Messages.Count);
		Assert.False(model.HasMoreMessages);
		Assert.Equal("Lesson 1 moved", model.Messages[0].Message);
	}

	[Fact]
	public async Task QR_code_shows_the_users_person_code()
	{
		var phone = await ProfileAsync();
		Assert.Null(await phone.TapAsync("\uf029"));
		var popup = await phone.Ui.Invoke(() => phone.CurrentPage);
		Assert.IsType<QRCodePopupPage>(popup);
		Shows(await phone.ShowAsync(), "PA-0001");
		var code = await phone.Ui.Invoke(() => ((IElementController)popup).Descendants().OfType<Syncfusion.Maui.Barcode.SfBarcodeGenerator>().Single());
		Assert.Equal("PA-0001", code.Value);
		Assert.NotNull(code.Source);
	}

	[Fact]
	public async Task Open_site_opens_the_portal_signed_in_with_a_token()
	{
		var phone = await ProfileAsync();
		Assert.Null(await phone.TapAsync("Open site"));
		var address = phone.Device.Opened.Last();
		Assert.Contains("/Account/LoginWithToken?token=", address);
		Assert.NotEmpty(address.Split("token=")[1]);
	}

	/// <summary>Puts a picture in the phone's gallery (the media picker's folder).</summary>
	static void AddPicture(Phone phone)
	{
		var folder = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(phone.Device.AppDataDirectory), "Pictures")).FullName;
		var path = Path.Combine(folder, "me.png");
		File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg=="));
	}

	[Fact]
	public async Task Photo_from_the_gallery_is_stored_and_saved_on_the_profile()
	{
		var phone = await ProfileAsync();
		AddPicture(phone);
		Assert.Null(await phone.TapAsync("Image"));
		Assert.IsType<PhotoSelectorPopupPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Assert.Null(await phone.TapAsync("Select"));

		// The popup closes once the server took the photo; the profile shows the stored file.
		var profile = await phone.Ui.Invoke(() => phone.CurrentPage);
		Assert.IsNotType<PhotoSelectorPopupPage>(profile);
		var url = AccountManager.Instance.CurrentUser.Photo?.StorageURL;
		Assert.StartsWith(Server.Url, url);
		using var http = new HttpClient();
		Assert.NotEmpty(await http.GetByteArrayAsync(url));
	}

	[Fact]
	public async Task Pupil_profile_shows_the_child_and_saves_its_photo()
	{
		var phone = await ProfileAsync();
		Assert.Null(await phone.TapAsync("Maksym Tkachenko"));
		var page = await phone.Ui.Invoke(() => phone.CurrentPage);
		Assert.IsType<SchoolApp.Pages.Pupils.PupilProfilePage>(page);
		Shows(await phone.ShowAsync(), "Maksym Tkachenko", "Class: 5-A");

		AddPicture(phone);
		// The photo at the top of the page is a button; without a photo it shows as "[image]".
		Assert.Null(await phone.TapAsync("image"));
		Assert.Null(await phone.TapAsync("Select"));
		var pupil = page.BindingContext.GetType().GetProperty("Pupil").GetValue(page.BindingContext);
		var url = ((SchoolApp.Models.Pupil)pupil).Photo?.StorageURL;
		Assert.StartsWith(Server.Url, url);
		// The button now shows the stored photo, which the server serves.
		Shows(await phone.ShowAsync(), "[" + Path.GetFileName(new Uri(url).AbsolutePath) + "]");
		using var http = new HttpClient();
		Assert.NotEmpty(await http.GetByteArrayAsync(url));
		// The server gives the saved photo back with the pupil's.
		var photos = await AskAsync(Parent, ParentPassword, "api/Pupil/GetPupilPhoto");
		Assert.Equal(url, (string)photos.Single(x => (int)x["ID"] == 1)["Photo"]["StorageURL"]);
	}

	/// <summary>Holds a picture of a QR code (an image file) before the phone's camera.</summary>
	static async Task ScanAsync(Phone phone, string text)
	{
		var code = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 240, Height = 240 } }.Write(text);
		using var picture = new SkiaSharp.SKBitmap(code.Width, code.Height, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul);
		System.Runtime.InteropServices.Marshal.Copy(code.Pixels, 0, picture.GetPixels(), code.Pixels.Length);
		var file = Path.Combine(Path.GetDirectoryName(phone.Device.AppDataDirectory), "qr.png");
		using (var stream = File.Create(file))
			picture.Encode(stream, SkiaSharp.SKEncodedImageFormat.Png, 100);
		Assert.Null(await phone.ScanAsync(file));
	}

	[Fact]
	public async Task Scanning_a_library_code_opens_the_library_page_it_names()
	{
		// A code the school does not know shows the server's error.
		var phone = await ProfileAsync();
		Assert.Null(await phone.TapAsync("Scan QR code"));
		await ScanAsync(phone, "SHOP-42");
		Assert.IsType<InformationPopupPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Shows(await phone.ShowAsync(), "not one of the school library's");

		// A book's code opens it in the reader's library to take it.
		Assert.Null(await phone.BackAsync());
		Assert.Null(await phone.TapAsync("Scan QR code"));
		await ScanAsync(phone, "LIB-0001");
		Assert.Contains(phone.Shown, x => x is SchoolApp.Pages.Library.MyLibraryPage);

		// A teacher scanning a copy taken and not yet confirmed goes to the borrowed items.
		phone = await ProfileAsync("teacher@school.example", "teacher123");
		Assert.Null(await phone.TapAsync("Scan QR code"));
		await ScanAsync(phone, "LIB-0004");
		Assert.Contains(phone.Shown, x => x is SchoolApp.Pages.Library.BorrowedLibraryPage);
	}

	/// <summary>Sends an anonymous message from the profile and returns the code the school gives for it.</summary>
	static async Task<string> SendAnonymousAsync(Phone phone, string title, string message)
	{
		Assert.Null(await phone.TapAsync("Anonymous messages"));
		Assert.Null(await phone.TapAsync("Send"));
		Assert.IsType<SendAnonymousMessagePopupPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Assert.Null(await phone.TypeAsync("1", title));
		Assert.Null(await phone.TypeAsync("2", message));
		Assert.Null(await phone.TapAsync("Send"));
		var code = ((SendAnonymousMessageViewModel)(await phone.Ui.Invoke(() => phone.CurrentPage)).BindingContext).Code;
		Assert.Null(await phone.BackAsync());
		return code;
	}

	[Fact]
	public async Task Anonymous_message_is_sent_and_tracked_by_its_code()
	{
		var phone = await ProfileAsync();
		var code = await SendAnonymousAsync(phone, "Bullying", "Someone is bullied in 5-A after lunch");
		Assert.False(string.IsNullOrEmpty(code));

		Assert.Null(await phone.TapAsync("Anonymous messages"));
		Assert.Null(await phone.TapAsync("Track"));
		Assert.Null(await phone.TypeAsync("1", code));
		Assert.Null(await phone.TapAsync("Track"));
		Shows(await phone.ShowAsync(), "Bullying", "Someone is bullied in 5-A after lunch");

		// A code the school never gave is refused.
		Assert.Null(await phone.TypeAsync("1", "NOPE"));
		Assert.Null(await phone.TapAsync("Track"));
		Assert.True(((TrackAnonymousMessageViewModel)(await phone.Ui.Invoke(() => phone.CurrentPage)).BindingContext).IsCodeInvalid);
	}

	[Fact]
	public async Task Anonymous_messages_need_a_title_and_are_limited_a_day()
	{
		var phone = await ProfileAsync();
		Assert.Null(await SendAnonymousAsync(phone, "", "No title"));
		Assert.NotNull(await SendAnonymousAsync(phone, "One", "First"));
		Assert.NotNull(await SendAnonymousAsync(phone, "Two", "Second"));
		Assert.Null(await SendAnonymousAsync(phone, "Three", "Third"));
		Assert.Contains(Acr.UserDialogs.UserDialogs.Requests, x => x.Message == "Too many anonymous messages from your IP address");
	}

	[Fact]
	public async Task Home_page_shows_its_widgets_and_tiles()
	{
		var phone = await Phones.SignInAsync(Parent, ParentPassword);
		Shows(await phone.ShowAsync(), "Вітаємо в Ліцеї №37!", "Oksana Tkachenko", "I am waiting at the gate: Sofia Tkachenko", "Payments", "Loyalty", "[Новини]", "[Календар]");
	}

	[Fact]
	public async Task Home_tiles_open_their_page_or_link()
	{
		var phone = await Phones.SignInAsync(Parent, ParentPassword);
		Assert.Null(await phone.TapAsync("Календар"));
		Assert.IsType<SchoolApp.Pages.Calendar.CalendarPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Assert.Null(await phone.BackAsync());
		Assert.Null(await phone.TapAsync("Сайт школи"));
		Assert.StartsWith("http", phone.Device.Opened.Last());
	}

	[Fact]
	public async Task Parent_sends_a_quick_notification_the_teacher_then_sees()
	{
		var phone = await Phones.SignInAsync(Parent, ParentPassword);
		Assert.Null(await phone.TapAsync("Please send my child out: Maksym Tkachenko"));
		Assert.IsType<QuestionPopupPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Assert.Null(await phone.TapAsync("Send"));
		Assert.Contains(Acr.UserDialogs.UserDialogs.Requests, x => x.Title == "Submitted");

		var latest = await AskAsync("teacher@school.example", "teacher123", "api/UserMessage/GetLatestNotifications");
		Assert.Equal("Please send my child out: Maksym Tkachenko", (string)latest[0]["Text"]);
		Assert.Equal("Oksana Tkachenko", (string)latest[0]["ParentFullName"]);

		// The teacher sees the call on its home page and confirms it in the list (newest first).
		phone = await Phones.SignInAsync("teacher@school.example", "teacher123", keepServer: true);
		Shows(await phone.ShowAsync(), "Oksana Tkachenko", "Please send my child out: Maksym Tkachenko");
		Assert.Null(await phone.TapAsync("All"));
		Assert.Null(await phone.TapAsync("[ ]"));
		await phone.SettleAsync();
		Assert.True((bool)(await AskAsync("teacher@school.example", "teacher123", "api/UserMessage/GetLatestNotifications"))[0]["IsApproved"]);

		// The parent's list then holds it confirmed.
		phone = await Phones.SignInAsync(Parent, ParentPassword, keepServer: true);
		Assert.Null(await phone.TapAsync("All"));
		var screen = await phone.ShowAsync();
		Assert.Contains("Please send my child out: Maksym Tkachenko\n[x]\n", screen);
		Assert.True((bool)(await AskAsync(Parent, ParentPassword, "api/UserMessage/GetLatestNotifications"))[0]["IsApproved"]);
	}

	[Fact]
	public async Task See_all_lists_the_latest_notifications_sent()
	{
		var phone = await Phones.SignInAsync(Parent, ParentPassword);
		Assert.Null(await phone.TapAsync("All"));
		Assert.IsType<NotificationListPopupPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		// The school approved this call: it shows ticked, and listing it sends nothing the server refuses for a parent.
		Shows(await phone.ShowAsync(), "Oksana Tkachenko (Maksym Tkachenko)", "I am waiting at the gate: Maksym Tkachenko", "[x]");
	}

	[Fact]
	public async Task Loyalty_widget_counts_only_the_active_points()
	{
		var phone = await Phones.SignInAsync(Parent, ParentPassword);
		// 50 + 20 active; the 15 spent are left out.
		Shows(await phone.ShowAsync(), "Loyalty\n[70]");
	}

	[Fact]
	public async Task Payment_widget_shows_each_balance_of_the_children()
	{
		var phone = await Phones.SignInAsync(Parent, ParentPassword);
		var screen = await phone.ShowAsync();
		// Meals: 450 paid of 450, 480 and 450 charged; the museum trip is not paid.
		Shows(screen, "Meals", "-930", "School trips", "-250", "Debt");
	}
}

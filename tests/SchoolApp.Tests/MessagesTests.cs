using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhoneHost.Platform;
using SchoolApp.Models;
using SchoolApp.Pages.Chat;
using SchoolApp.Pages.Messages;
using SchoolApp.Pages.Teachers;
using SchoolApp.ViewModels.Chat;
using MessageType = SchoolApp.Shared.Models.MessageType;
using SchoolApp.ViewModels.Messages;

namespace SchoolApp.Tests;

/// <summary>
/// Messages (groups, a conversation, sending, editing, reactions), teachers and chat, from the home tiles.
/// Seed (seed.messages.json): the parent writes in group 21 (for Maksym) with Olena Kovalenko (group 1).
/// </summary>
public class MessagesTests
{
	#region Helpers

	/// <summary>A client signed in at the server stand-in as the given account (the server's view of the results).</summary>
	static async Task<HttpClient> ServerAs(string email, string password)
	{
		var http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Server.Url) };
		var body = JsonConvert.SerializeObject(new { LoginModel = new { Identifier = email, Token = password } });
		(await http.PostAsync("api/Security/SignIn", new StringContent(body, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
		return http;
	}

	static async Task<JToken> GetAsync(HttpClient http, string address) => JToken.Parse(await http.GetStringAsync(address));

	/// <summary>The teacher's side of the conversation with the parent's group for Maksym, newest first.</summary>
	static async Task<JArray> TeacherThreadAsync() =>
		(JArray)await GetAsync(await ServerAs("teacher@school.example", "teacher123"), "api/UserMessage/GetMessageGroupMessages?selectedMessageGroupID=1&senderMessageGroupID=21");

	static async Task<T> OnPageAsync<T>(Phone phone) where T : class =>
		await phone.Ui.Invoke(() => phone.CurrentPage.BindingContext as T);

	static async Task RunAsync(Phone phone, Action action)
	{
		await phone.Ui.Invoke(action);
		await phone.SettleAsync();
	}

	/// <summary>The parent opens Messages and the conversation with Olena Kovalenko.</summary>
	static async Task<(Phone, MessageListViewModel)> OpenThreadAsync()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await phone.TapAsync("Повідомлення");
		Assert.Contains("1. Olena Kovalenko | Thank you, he will bring it tomorrow.", await ShownAsync(phone, "1. Olena Kovalenko"));
		await phone.PickAsync(1);
		Assert.IsType<MessageListPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		return (phone, await OnPageAsync<MessageListViewModel>(phone));
	}

	/// <summary>The screen once it shows the text (a dialog opens after the work before it), or after five seconds.</summary>
	static async Task<string> ShownAsync(Phone phone, string text)
	{
		var screen = await phone.ShowAsync();
		for (var i = 0; i < 50 && !screen.Contains(text); i++)
		{
			await Task.Delay(100);
			screen = await phone.ShowAsync();
		}
		return screen;
	}

	/// <summary>Presses OK on the open confirmation (Acr.UserDialogs).</summary>
	static async Task ConfirmAsync(Phone phone)
	{
		Assert.Null(await phone.TapAsync("Yes"));
		await phone.SettleAsync();
	}

	static string DataFolder(Phone phone, string name) => Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(phone.Device.AppDataDirectory), name)).FullName;

	/// <summary>
	/// A long conversation shows its newest 20 rows, without the oldest; the older ones come when the reader
	/// reaches the top (a second after the list came): the oldest row is then the first, the newest the last.
	/// </summary>
	static async Task OlderRowsOnTopAsync(Phone phone, string newest, string oldestText, string oldest, int count)
	{
		var screen = await phone.ShowAsync();
		Assert.Contains("20. " + newest, screen);
		Assert.DoesNotContain(oldestText, screen);
		await Task.Delay(1000);
		Assert.Null(await phone.ScrollAsync("top"));
		screen = await phone.ShowAsync();
		Assert.Contains("1. " + oldest, screen);
		Assert.Contains(count + ". " + newest, screen);
	}

	#endregion

	[Fact]
	public async Task Parent_reads_a_message_group_and_replies()
	{
		var (phone, vm) = await OpenThreadAsync();
		var screen = await phone.ShowAsync();
		Assert.Contains("Maksym did not hand in his mathematics homework.", screen);

		// A long press on the teacher's message opens its menu.
		Assert.Null(await phone.HoldAsync(1));
		Assert.Null(await phone.TapAsync("Reply"));
		await phone.TypeAsync("1", "He has done it now.");
		Assert.Null(await phone.TapAsync("send_icon"));

		Assert.Contains("He has done it now.", await phone.ShowAsync());
		var sent = (await TeacherThreadAsync()).First();
		Assert.Equal("He has done it now.", (string)sent["Message"]);
		Assert.True((bool)sent["IsReceived"]);
		Assert.Equal(1, (int)sent["ReplyMessage"]["ID"]);
		// Opening the conversation read the teacher's message: only the English teacher's is unread.
		var info = await (await ServerAs("parent@school.example", "parent123")).PostAsync("api/General/GetUserGeneralInfo?fetchDayLimits=false", null);
		Assert.Equal(1, (int)JToken.Parse(await info.Content.ReadAsStringAsync())["NumberOfUnreadMessages"]);

		// The reply has reactions of its own: a 👍 on it and one on the teacher's message count once each.
		Assert.Null(await phone.HoldAsync(3));
		Assert.Null(await phone.TapAsync("👍"));
		Assert.Null(await phone.HoldAsync(1));
		Assert.Null(await phone.TapAsync("👍"));
		screen = await phone.ShowAsync();
		Assert.Contains("[Maksym did not hand in his mathematics homework.] | [08.12.2026 | 15:00] | [👍] | [1]", screen);
		Assert.Matches(@"3\. .*\[He has done it now\.\] \| \[👍\] \| \[1\]", screen);
		var thread = await TeacherThreadAsync();
		Assert.All(new[] { thread[0], thread.Single(x => (int)x["ID"] == 1) }, m => Assert.Equal(new[] { "Oksana Tkachenko" }, m["Reactions"].Single(x => (string)x["ReactionName"] == "👍")["SelectedUsers"].Values<string>()));
	}

	[Fact]
	public async Task Parent_sends_a_photo_a_video_and_two_files_and_the_teacher_receives_them()
	{
		var (phone, vm) = await OpenThreadAsync();
		var photo = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
		File.WriteAllBytes(Path.Combine(DataFolder(phone, "Pictures"), "board.png"), photo);
		File.WriteAllBytes(Path.Combine(DataFolder(phone, "Movies"), "experiment.mp4"), new byte[] { 0, 0, 0, 0x18, 0x66, 0x74, 0x79, 0x70 });
		File.WriteAllText(Path.Combine(DataFolder(phone, "Documents"), "homework.pdf"), "%PDF-1.4 homework");

		// The gallery, video and file buttons (their icons); a second file after the first, whose row shows the same file icon.
		Assert.Null(await phone.TapAsync("\uF302"));
		Assert.Null(await phone.TapAsync("\uF03D"));
		Assert.Null(await phone.TapAsync("\uF15B"));
		File.WriteAllText(Path.Combine(DataFolder(phone, "Documents"), "answers.pdf"), "%PDF-1.4 answers");
		Assert.Null(await phone.TapAsync("\uF15B"));

		Assert.Equal(new[] { MessageType.Photo, MessageType.Video, MessageType.File, MessageType.File }, vm.Messages.TakeLast(4).Select(x => x.MessageType));
		var thread = await TeacherThreadAsync();
		Assert.Equal(new[] { 3, 3, 2, 1 }, thread.Take(4).Select(x => (int)x["MessageType"]));
		Assert.Equal(new[] { "answers.pdf", "homework.pdf" }, thread.Take(2).Select(x => (string)x["Files"][0]["Name"]));
		// The uploads are served back at the addresses the app was given.
		using var http = new HttpClient();
		Assert.Equal("%PDF-1.4 homework", await http.GetStringAsync((string)thread[1]["Files"][0]["StorageURL"]));
		Assert.Equal(photo, await http.GetByteArrayAsync((string)thread[3]["Files"][0]["StorageURL"]));
		// Open, from each file's menu, opens that message's own file.
		Assert.Null(await phone.HoldAsync(5));
		Assert.Null(await phone.TapAsync("Open"));
		Assert.Equal((string)thread[1]["Files"][0]["StorageURL"], phone.Device.Opened.Last());
		Assert.Null(await phone.HoldAsync(6));
		Assert.Null(await phone.TapAsync("Open"));
		Assert.Equal((string)thread[0]["Files"][0]["StorageURL"], phone.Device.Opened.Last());

		// The teacher's received video row: its sender, its player on the uploaded video and its time.
		var teacher = await Phones.StartAsync(true);
		await teacher.Ui.Invoke(() => SchoolApp.Synchronization.AccountManager.Instance.ManualLoginUser("teacher@school.example", "teacher123", SchoolApp.Shared.Models.LoginType.Teacher, "teacher@school.example"));
		await teacher.SettleAsync();
		await teacher.TapAsync("Повідомлення");
		await teacher.PickAsync(1);
		Assert.Matches(@"\[Oksana Tkachenko\] \| \{video: " + Regex.Escape((string)thread[2]["Files"][0]["StorageURL"]) + @" Playing\} \| \[\d\d\.\d\d\.\d{4} \| \d\d:\d\d\]", await teacher.ShowAsync());
	}

	[Fact]
	public async Task Parent_edits_reacts_to_and_deletes_messages()
	{
		var (phone, vm) = await OpenThreadAsync();

		// Row 1 is the teacher's message, row 2 the parent's own: only an own message can be edited and deleted.
		Assert.Null(await phone.HoldAsync(1));
		Assert.DoesNotContain("[Edit]", await phone.ShowAsync());
		await phone.BackAsync();
		Assert.Null(await phone.HoldAsync(2));
		Assert.Null(await phone.TapAsync("Edit"));
		Assert.True(vm.IsEditingMode);
		await phone.TypeAsync("1", "Thank you, he will bring it on Monday.");
		Assert.Null(await phone.TapAsync("send_icon"));
		Assert.Contains("Thank you, he will bring it on Monday.", await phone.ShowAsync());
		Assert.Equal("Thank you, he will bring it on Monday.", (string)(await TeacherThreadAsync()).Single(x => (int)x["ID"] == 2)["Message"]);

		// A reaction; the same one again takes it back, another one replaces it.
		async Task React(string reaction)
		{
			Assert.Null(await phone.HoldAsync(1));
			Assert.Null(await phone.TapAsync(reaction));
		}
		await React("❤️");
		Assert.Contains("[Maksym did not hand in his mathematics homework.] | [08.12.2026 | 15:00] | [❤️] | [1]", await phone.ShowAsync());
		var reacted = vm.Messages.Single(x => x.Id == 1);
		await React("❤️");
		Assert.Empty(reacted.VisibleReactions);
		await React("👍");
		await React("😂");
		Assert.Equal("😂", Assert.Single(reacted.VisibleReactions).Name);

		Assert.Null(await phone.HoldAsync(2));
		Assert.Null(await phone.TapAsync("Delete"));
		await ConfirmAsync(phone);
		Assert.DoesNotContain("he will bring it on Monday", await phone.ShowAsync());
		Assert.DoesNotContain(vm.Messages, x => x.Id == 2);

		var thread = await TeacherThreadAsync();
		Assert.True((bool)thread.Single(x => (int)x["ID"] == 2)["IsRemoved"]);
		var reactions = thread.Single(x => (int)x["ID"] == 1)["Reactions"];
		Assert.Equal(new[] { "Oksana Tkachenko" }, reactions.Single(x => (string)x["ReactionName"] == "😂")["SelectedUsers"].Values<string>());
		Assert.Empty(reactions.Single(x => (string)x["ReactionName"] == "❤️")["SelectedUsers"]);
	}

	[Fact]
	public async Task Parent_sees_the_teachers_opens_a_profile_and_messages_a_teacher()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await phone.TapAsync("Вчителі");
		var screen = await phone.ShowAsync();
		// Maksym's class 5-A: its class teacher and the English teacher.
		Assert.Contains("Olena Kovalenko", screen);
		Assert.Contains("Iryna Bondar", screen);
		Assert.DoesNotContain("Andrii Melnyk", screen);

		await phone.TapAsync("Teacher profile");
		Assert.IsType<TeacherProfilePage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		screen = await phone.ShowAsync();
		Assert.Contains("Olena Kovalenko", screen);
		Assert.Contains("Mathematics, Physics", screen);
		await phone.BackAsync();

		await phone.TapAsync("Message");
		Assert.IsType<MessageListPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		Assert.Contains("Maksym did not hand in his mathematics homework.", await phone.ShowAsync());
		await phone.TypeAsync("1", "Can we meet on Thursday?");
		Assert.Null(await phone.TapAsync("send_icon"));
		Assert.Contains("[Can we meet on Thursday?]", await phone.ShowAsync());
		Assert.Equal("Can we meet on Thursday?", (string)(await TeacherThreadAsync()).First()["Message"]);

		// Only parents and pupils message teachers from this list.
		phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		await phone.TapAsync("Вчителі");
		screen = await phone.ShowAsync();
		Assert.Contains("[Teacher profile]", screen);
		Assert.DoesNotContain("[Message]", screen);
	}

	[Fact]
	public async Task Parent_reads_a_chat_and_writes_edits_reacts_and_deletes_in_it()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await phone.TapAsync("Чат");
		Assert.Contains("5-A parents", await phone.ShowAsync());
		await phone.PickAsync(1);
		Assert.IsType<ChatPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		var screen = await phone.ShowAsync();
		Assert.Contains("The meeting is on Friday at 18:00.", screen);
		Assert.Contains("[\uF060]\nChat\n[\uF007]", screen);
		var vm = await OnPageAsync<ChatViewModel>(phone);

		// The members, from the header's command.
		await phone.TapAsync("\uF007");
		Assert.IsType<ChatMembersPopupPage>(await phone.Ui.Invoke(() => phone.CurrentPage));
		screen = await phone.ShowAsync();
		Assert.Contains("[Oksana Tkachenko]", screen);
		Assert.Contains("[Olena Kovalenko]", screen);
		await phone.BackAsync();

		await phone.TypeAsync("1", "We will come.");
		Assert.Null(await phone.TapAsync("send_icon"));
		Assert.Contains("3. [Oksana Tkachenko] | [We will come.]", await phone.ShowAsync());
		Assert.Null(await phone.HoldAsync(3));
		Assert.Null(await phone.TapAsync("Edit"));
		await phone.TypeAsync("1", "We will both come.");
		Assert.Null(await phone.TapAsync("send_icon"));
		Assert.Contains("3. [Oksana Tkachenko] | [We will both come.]", await phone.ShowAsync());
		Assert.Null(await phone.HoldAsync(1));
		Assert.Null(await phone.TapAsync("👍"));
		Assert.Matches(@"1\. \[Olena Kovalenko\] \| \[The meeting is on Friday at 18:00\.\] \|.* \[👍\] \| \[1\]", await phone.ShowAsync());
		File.WriteAllText(Path.Combine(DataFolder(phone, "Documents"), "agenda.pdf"), "%PDF-1.4 agenda");
		await RunAsync(phone, () => vm.SendFileCommand.Execute(null));
		Assert.Equal("👍", Assert.Single(vm.Messages.Single(x => x.Id == 1).VisibleReactions).Name);

		var teacher = await ServerAs("teacher@school.example", "teacher123");
		var chat = (JArray)await GetAsync(teacher, "api/ChatMessage/GetChatMessages?selectedChatID=1");
		Assert.Equal("agenda.pdf", (string)chat[0]["Files"][0]["Name"]);
		Assert.Equal("We will both come.", (string)chat[1]["Message"]);
		Assert.Equal("Oksana Tkachenko", (string)chat[1]["UserFullName"]);
		Assert.Equal(new[] { "Oksana Tkachenko" }, chat.Single(x => (int)x["ID"] == 1)["Reactions"].Single(x => (int)x["ReactionID"] == 1)["SelectedUsers"].Values<string>());
		// Reading the chat marked the teacher's message as seen.
		Assert.Equal(0, (int)(await GetAsync(await ServerAs("parent@school.example", "parent123"), "api/ChatMessage/GetChatList"))["ChatModels"].Count(x => (bool)x["IsReceived"] && (int)x["MessageStatus"] != 2));

		Assert.Null(await phone.HoldAsync(3));
		Assert.Null(await phone.TapAsync("Delete"));
		await ConfirmAsync(phone);
		Assert.DoesNotContain("We will both come.", await phone.ShowAsync());
		chat = (JArray)await GetAsync(teacher, "api/ChatMessage/GetChatMessages?selectedChatID=1");
		Assert.True((bool)chat[1]["IsRemoved"]);

		// A reply to the reacted message starts with no reactions of its own: a 👍 on it leaves the first one's.
		Assert.Null(await phone.HoldAsync(1));
		Assert.Null(await phone.TapAsync("Reply"));
		await phone.TypeAsync("1", "Thank you.");
		Assert.Null(await phone.TapAsync("send_icon"));
		Assert.Null(await phone.HoldAsync(4));
		Assert.Null(await phone.TapAsync("👍"));
		screen = await phone.ShowAsync();
		Assert.Matches(@"1\. \[Olena Kovalenko\] \| \[The meeting is on Friday at 18:00\.\] \|.* \[👍\] \| \[1\]", screen);
		Assert.Matches(@"4\. \[Oksana Tkachenko\] \|.* \[Thank you\.\] \|.* \[👍\] \| \[1\]", screen);
		chat = (JArray)await GetAsync(teacher, "api/ChatMessage/GetChatMessages?selectedChatID=1");
		Assert.Equal("Thank you.", (string)chat[0]["Message"]);
		Assert.All(new[] { chat[0], chat.Single(x => (int)x["ID"] == 1) }, m => Assert.Equal(new[] { "Oksana Tkachenko" }, m["Reactions"].Single(x => (int)x["ReactionID"] == 1)["SelectedUsers"].Values<string>()));

		// A long chat shows its newest 20; the two older ones come when the reader reaches the top.
		await phone.BackAsync();
		await phone.PickAsync(2);
		await OlderRowsOnTopAsync(phone, "[Oksana Tkachenko] | [See you on the day of the trip.]", "The class is going to the planetarium.", "[Olena Kovalenko] | [The class is going to the planetarium.]", 22);
	}

	[Fact]
	public async Task Parent_switches_between_message_groups_and_starts_a_conversation()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await phone.TapAsync("Повідомлення");
		// The parent writes for each child from its own group; Sofia's has the English teacher's message.
		await phone.TapAsync("Oksana Tkachenko (Maksym Tkachenko)");
		await phone.PickAsync(2);
		var screen = await phone.ShowAsync();
		Assert.Contains("1. Iryna Bondar | Sofia's English essay was the best in the class.", screen);
		Assert.DoesNotContain("Thank you, he will bring it tomorrow.", screen);

		// A new message: the addressees are the teachers of Sofia's class 8-B.
		var list = await OnPageAsync<MessageMainListViewModel>(phone);
		await RunAsync(phone, () => list.TopMenuCommands[0].Command.Execute(null));
		screen = await phone.ShowAsync();
		Assert.Contains("Andrii Melnyk", screen);
		Assert.Contains("Olena Kovalenko", screen);
		Assert.Contains("2. [A] | [Andrii Melnyk]", screen);
		Assert.DoesNotContain("Maksym", screen);
		await phone.PickAsync(2);
		var vm = await OnPageAsync<MessageListViewModel>(phone);
		Assert.Empty(vm.Messages);
		await phone.TypeAsync("1", "Sofia will miss Friday's lesson.");
		Assert.Null(await phone.TapAsync("send_icon"));

		var parent = await ServerAs("parent@school.example", "parent123");
		var thread = (JArray)await GetAsync(parent, "api/UserMessage/GetMessageGroupMessages?selectedMessageGroupID=22&senderMessageGroupID=2");
		Assert.Equal("Sofia will miss Friday's lesson.", (string)Assert.Single(thread)["Message"]);
	}

	[Fact]
	public async Task Empty_texts_and_too_big_videos_and_files_are_not_sent()
	{
		var (phone, vm) = await OpenThreadAsync();
		var count = vm.Messages.Count;

		await phone.TypeAsync("1", "   ");
		await phone.TapAsync("send_icon");

		// The school allows videos up to 50 MB (MaxVideoSizeMb); files may have 50 MB.
		using (var video = File.Create(Path.Combine(DataFolder(phone, "Movies"), "long.mp4")))
			video.SetLength(51L * 1048576);
		await RunAsync(phone, () => vm.SendVideoCommand.Execute(null));
		Assert.Contains("Upload error", await ShownAsync(phone, "Upload error"));
		await phone.TapAsync("OK");

		using (var file = File.Create(Path.Combine(DataFolder(phone, "Documents"), "scan.pdf")))
			file.SetLength(51L * 1048576);
		await RunAsync(phone, () => vm.SendFileCommand.Execute(null));
		Assert.Contains("Upload error", await ShownAsync(phone, "Upload error"));
		await phone.TapAsync("OK");

		Assert.Equal(count, vm.Messages.Count);
		Assert.Equal(2, (await TeacherThreadAsync()).Count);
	}

	[Fact]
	public async Task A_long_conversation_loads_older_messages_when_scrolled_to_the_top()
	{
		// Seed: 24 messages with Olena Kovalenko about Sofia's physics project.
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await phone.TapAsync("Повідомлення");
		await phone.TapAsync("Oksana Tkachenko (Maksym Tkachenko)");
		await phone.PickAsync(2);
		Assert.Contains("2. Olena Kovalenko | Thank you. I look forward to reading it.", await phone.ShowAsync());
		await phone.PickAsync(2);

		// The newest 20 first; the four older ones come when the reader reaches the top.
		await OlderRowsOnTopAsync(phone, "[Olena Kovalenko] | [Thank you. I look forward to reading it.]", "wind turbine", "[Oksana Tkachenko] | [Sofia wants to build a small wind turbine for the physics project.]", 24);
		Assert.False((await OnPageAsync<MessageListViewModel>(phone)).HasMoreMessages);
	}
}

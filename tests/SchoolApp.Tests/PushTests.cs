using PhoneHost.Platform;

namespace SchoolApp.Tests;

public class PushTests
{
	[Fact]
	public async Task Probe()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		var log = await phone.ShowAsync();
		log += "\n=====\n" + await phone.DoAsync("push {\"title\":\"News\",\"body\":\"A new item\",\"notificationmessagetypeid\":2,\"NewsId\":2}");
		log += "\n=====\n" + await phone.DoAsync("tap Open");
		log += "\n=====\n" + (await phone.Ui.Invoke(() => phone.CurrentPage))?.GetType().FullName;
		log += "\n=====sub " + OneSignalSDK.DotNet.OneSignal.User.PushSubscription.Id;
		File.WriteAllText("/tmp/push/probe.txt", log);
	}
}

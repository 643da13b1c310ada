using PhoneHost.Platform;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

// The app's statics (Application.Current, the Essentials, the account and cache managers) are
// process-wide: one phone runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SchoolApp.Tests;

public static class Phones
{
	/// <summary>Starts the app on a phone with an empty data folder of its own.</summary>
	public static Task<Phone> StartAsync(bool online)
	{
		// No test reaches the servers the code names: the app calls the stand-in.
		Environment.SetEnvironmentVariable("SCHOOLAPP_SERVER_URL", Server.Url);
		var data = Directory.CreateTempSubdirectory("schoolapp-phone-").FullName;
		return Phone.StartAsync(MauiProgram.CreateMauiApp, data, online);
	}

	/// <summary>Starts the server afresh and a phone on it, signed in through the app's account manager.</summary>
	public static async Task<Phone> SignInAsync(string email, string password)
	{
		await Server.StartAsync();
		var phone = await StartAsync(online: true);
		var result = await phone.Ui.Invoke(() => AccountManager.Instance.ManualLoginUser(email, password, LoginType.Teacher, email));
		Assert.True(result.Message == null, result.Message);
		await phone.SettleAsync();
		return phone;
	}
}

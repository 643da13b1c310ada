using System.Reflection;
using System.Runtime.CompilerServices;
using PhoneHost.Platform;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

// The app's statics (Application.Current, the Essentials, the account and cache managers) are
// process-wide: one phone runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SchoolApp.Tests;

public static class Phones
{
	/// <summary>
	/// No test reaches the servers the code names: the app calls the stand-in. The app's helpers read
	/// its address once, the first time a test touches them (SchoolHelper before a phone starts), so it is set before any test runs.
	/// </summary>
	[ModuleInitializer]
	internal static void PointAtServer() => Environment.SetEnvironmentVariable("SCHOOLAPP_SERVER_URL", Server.Url);

	/// <summary>Starts the app on a phone with an empty data folder of its own.</summary>
	public static Task<Phone> StartAsync(bool online) => StartAsync(online, Directory.CreateTempSubdirectory("schoolapp-phone-").FullName);

	/// <summary>Starts the app on a phone whose data folder is given: what an earlier start kept there stays.</summary>
	public static Task<Phone> StartAsync(bool online, string data)
	{
		return Phone.StartAsync(() => { NewProcess(); return MauiProgram.CreateMauiApp(); }, data, online);
	}

	/// <summary>
	/// A phone starts the app in a new process; here the tests share one, so the app's singletons
	/// and popup service (Instance) get the fields a new process gives them, the secure cache its new
	/// folder, and no dialog stays open.
	/// </summary>
	static void NewProcess()
	{
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		foreach (var type in typeof(MauiProgram).Assembly.GetTypes().Concat(typeof(Mopups.Services.MopupService).Assembly.GetTypes()))
		{
			var instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)?.GetValue(null);
			if (instance?.GetType() != type) continue;
			var fresh = Activator.CreateInstance(type, true);
			for (var t = type; t != typeof(object); t = t.BaseType)
				foreach (var field in t.GetFields(all | BindingFlags.DeclaredOnly))
					field.SetValue(instance, field.GetValue(fresh));
		}
		Akavache.BlobCache.Secure = null;
		((System.Collections.IList)typeof(Acr.UserDialogs.UserDialogs).GetField("_Requests", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
	}

	/// <summary>Starts the server afresh (unless <paramref name="keepServer"/>) and a phone on it, signed in through the app's account manager.</summary>
	public static async Task<Phone> SignInAsync(string email, string password, bool keepServer = false)
	{
		if (!keepServer) await Server.StartAsync();
		var phone = await StartAsync(online: true);
		var result = await phone.Ui.Invoke(() => AccountManager.Instance.ManualLoginUser(email, password, LoginType.Teacher, email));
		Assert.True(result.Message == null, result.Message);
		await phone.SettleAsync();
		return phone;
	}
}

using PhoneHost.Platform;

// The app's statics (Application.Current, the Essentials, the account and cache managers) are
// process-wide: one phone runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SchoolApp.Tests;

public static class Phones
{
	/// <summary>Starts the app on a phone with an empty data folder of its own.</summary>
	public static Task<Phone> StartAsync(bool online)
	{
		// No test reaches the servers the code names.
		if (Environment.GetEnvironmentVariable("SCHOOLAPP_SERVER_URL") == null)
			Environment.SetEnvironmentVariable("SCHOOLAPP_SERVER_URL", "http://127.0.0.1:9");
		var data = Directory.CreateTempSubdirectory("schoolapp-phone-").FullName;
		return Phone.StartAsync(MauiProgram.CreateMauiApp, data, online);
	}
}

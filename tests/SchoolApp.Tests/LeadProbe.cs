namespace SchoolApp.Tests;
public class LeadProbeTests
{
	[Fact]
	public async Task Probe()
	{
		var phone = await Phones.SignInAsync("teacher@school.example", "teacher123");
		foreach (var line in new[] { "tap Профіль", "tap Connected users", "tap Use code", "type Code LINK-OT1", "tap Connect" })
			Console.WriteLine("> " + line + "\n" + await phone.DoAsync(line));
		phone = await Phones.SignInAsync("parent@school.example", "parent123");
		foreach (var line in new[] { "tap Профіль", "tap Select location", "pick 2", "show" })
			Console.WriteLine("> " + line + "\n" + await phone.DoAsync(line));
		Console.WriteLine(Synchronization.AccountManager.Instance.CurrentUser.LocationID);
	}
}

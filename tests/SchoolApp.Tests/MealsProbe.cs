namespace SchoolApp.Tests;
public class MealsProbe
{
	[Fact]
	public async Task Probe()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		await phone.DoAsync("tap Гаманець");
		await phone.SettleAsync();
		var vm = await phone.Ui.Invoke(() => ((SchoolApp.Pages.AppMain.MainPage)phone.CurrentPage).GetCurrentView().BindingContext as SchoolApp.ViewModels.PupilPayment.PupilPaymentViewModel);
		Console.WriteLine("items " + vm.Items?.Count);
		var t = phone.Ui.Invoke(() => { try { vm.ShowAllPayments = true; } catch (Exception e) { Console.WriteLine("EXC " + e); } Console.WriteLine("C set"); });
		Console.WriteLine("D " + (await Task.WhenAny(t, Task.Delay(3000)) == t));
		var th = (Thread)typeof(PhoneHost.Platform.UiThread).GetField("_thread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(phone.Ui);
		th.Interrupt();
		Console.WriteLine("E " + (await Task.WhenAny(t, Task.Delay(3000)) == t));
	}
}

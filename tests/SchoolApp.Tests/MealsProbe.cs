using System.Reflection;
namespace SchoolApp.Tests;
public class MealsProbe
{
	[Fact]
	public async Task Probe()
	{
		var phone = await Phones.SignInAsync("parent@school.example", "parent123");
		foreach (var line in new[] { "tap Харчування", "tap Oksana Tkachenko", "pick 1" })
			await phone.DoAsync(line);
		var nav = typeof(SchoolApp.Base.Page.PageNavigation).GetField("_isNavigating", BindingFlags.NonPublic | BindingFlags.Static);
		Console.WriteLine("isNavigating " + nav.GetValue(null));
		await phone.Ui.Invoke(() =>
		{
			var vm = (SchoolApp.ViewModels.Meals.MenuPupilOverviewViewModel)phone.CurrentPage.BindingContext;
			var sf = typeof(SchoolApp.Base.ViewModels.BasePupilPageModel).GetField("SelectedFilter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm) as SchoolApp.Synchronization.SelectedFilter;
			Console.WriteLine("filter " + sf.SelectedType + " " + sf.SelectedID + " items " + vm.Items.Count);
			vm.SelectedItem = vm.Items[0];
		});
		await phone.SettleAsync();
		Console.WriteLine(string.Join(",", phone.Shown.Select(x => x.GetType().Name)));
		Console.WriteLine(await phone.ShowAsync());
	}
}

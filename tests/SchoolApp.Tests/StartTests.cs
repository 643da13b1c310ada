/*
 * Starts the app without a connection and checks that it passed through the loading page, ended on
 * the connection page with its view model, and reports the connection as missing.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Pages;
using SchoolApp.Pages.Connection;
using SchoolApp.ViewModels.Connection;

namespace SchoolApp.Tests;

public class StartTests
{
	[Fact]
	public async Task Offline_start_goes_from_the_loading_page_to_the_connection_page()
	{
		var phone = await Phones.StartAsync(online: false);

		Assert.IsType<App>(phone.App);
		Assert.Contains(phone.Shown, page => page is LoadingPage);
		// The current page is read through the phone's UI dispatcher rather than directly from the
		// test thread.
		var page = await phone.Ui.Invoke(() => phone.CurrentPage);
		Assert.IsType<InternetConnectionPage>(page);
		Assert.Equal(ServerState.InternetConnectionMising, RestServiceClient.GetNetworkAndServerState());
		Assert.IsType<InternetConnectionViewModel>(page.BindingContext);
	}
}

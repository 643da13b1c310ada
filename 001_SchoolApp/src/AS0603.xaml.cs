/*
 * Shows a page whose heading and visible sections depend on the current user's InsertMode, then
 * offers ways onward: a search page, a camera QR scan, or opening AS0103 directly with a fixed
 * address. Scanned text goes to AS0103.asyncAS0103, which builds the next page. The shared
 * BaseViewModel's IsBusy flag brackets each awaited navigation, and the tapped button stays
 * disabled meanwhile so a second tap cannot start another push.
 */
using System;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using SchoolApp.models;
using SchoolApp.controls;

namespace SchoolApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AS0603 : AsContentPage
	{
		BaseViewModel BVM { get; set; }
		public AS0603()
		{
			InitializeComponent();

			// InsertMode values "0", "1" and "2" pick the heading and section visibility; any
			// other value keeps the XAML defaults.
			switch (App._APPUser.InsertMode)
			{
				case "0":
					this.sl_srh.IsVisible = true;
					LB_1.Text = "加入孩子，您可以這樣做:";
					break;
				case "1":
					this.sl_qrcode.IsVisible = false;
					LB_1.Text = "加入教師，您可以這樣做:";
					break;
				case "2":
					this.sl_qrcode.IsVisible = false;
					LB_1.Text = "加入學生，您可以這樣做:";
					break;
				default:
					break;
			}


			BVM = new BaseViewModel();
			BindingContext = BVM;
		}

		async void BTN_SrhSch(object sender, EventArgs e)
		{
			BVM.IsBusy = true;
			((Button)sender).IsEnabled = false;

			await Navigation.PushAsync(await AS0604.AS0604async(), true);

			BVM.IsBusy = false;
			((Button)sender).IsEnabled = true;
		}

		async void BTN_QrCode(object sender, EventArgs e)
		{
			BVM.IsBusy = true;
			((Button)sender).IsEnabled = false;
			try
			{
				var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
				if (status != PermissionStatus.Granted)
				{
					await Permissions.RequestAsync<Permissions.Camera>();
				}

				// Status is read again because the result of RequestAsync is not kept, so only a
				// Granted recheck opens the scanner.
				if (await Permissions.CheckStatusAsync<Permissions.Camera>() == PermissionStatus.Granted)
				{
					ZXingScannerPage scanPage = new ZXingScannerPage(new MobileBarcodeScanningOptions { AutoRotate = false, UseFrontCameraIfAvailable = false, TryHarder = true }, null)
					{
						DefaultOverlayTopText = "Align the barcode within the frame",
						DefaultOverlayBottomText = string.Empty,
						DefaultOverlayShowFlashButton = true,
						Title = "掃描",
					};

					ToolbarItem TI_1 = new ToolbarItem
					{
						Text = "取消",
						Command = new Command(async () =>
						{
							scanPage.IsScanning = false;
							await Navigation.PopAsync();
						}),
					};
					scanPage.ToolbarItems.Add(TI_1);
					await Navigation.PushAsync(scanPage);

					scanPage.OnScanResult += (result) =>
					{
						// Scanning stops first so further detections do not queue more pops, and
						// navigation runs on the main thread as page changes require.
						scanPage.IsScanning = false;

						Device.BeginInvokeOnMainThread(async () => {
							await Navigation.PopAsync();
							BVM.IsBusy = true;
							await Navigation.PushAsync(await AS0103.asyncAS0103(result.Text));
							BVM.IsBusy = false;
						});
					};
				}
				else
				{
					await DisplayAlert("警告", "此應用程式需要相機權限", "確定");
				}
			}
			catch
			{
				// Any exception from the permission calls or the scanner push ends here.
				await DisplayAlert("警告", "相機權限錯誤", "確定");
			}

			// Reached once the scanner is pushed, not after a scan, so the busy flag clears while
			// the scanner is showing.
			BVM.IsBusy = false;
			((Button)sender).IsEnabled = true;
		}

		async void BTN_QrCode2(object sender, EventArgs e)
		{
			await Navigation.PushAsync(await AS0103.asyncAS0103("http://scores.example/SCORESTD/?ASParam=ASPARAM_PLACEHOLDER"));
		}

	}
}

/*
 * Start page of the app, whose two button handlers navigate to other pages. Each handler disables
 * the pressed button and sets BVM.IsBusy while it works. The search handler awaits
 * AS0102.AS0102async to build the next page, then pushes it. The QR handler obtains camera
 * permission and pushes a ZXing scanner page. A scan result pops the scanner and pushes the page
 * that AS0103.asyncAS0103 builds from the scanned text.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using SchoolApp.controls;
using SchoolApp.models;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0101 : AsContentPage
    {
        BaseViewModel BVM { get; set; }


        public AS0101()
        {
            InitializeComponent();
            Title = "校務資訊系統";

            // BVM is also the BindingContext, so views bound to IsBusy follow what both handlers
            // set.
            BVM = new BaseViewModel();
            BindingContext = BVM;
        }

        async void BTN_SrhSch(object sender, EventArgs e)
        {
            
            BVM.IsBusy = true;

            var valueS = (Button)sender;
            valueS.IsEnabled = false;

            // The button stays disabled until the page is built and pushed, so repeated taps
            // cannot start a second navigation.
            await Navigation.PushAsync(await AS0102.AS0102async(), true);

            BVM.IsBusy = false;
            valueS.IsEnabled = true;

        }


        async void BTN_QrCode(object sender, EventArgs e)
        {
            BVM.IsBusy = true;

            var valueS = (Button)sender;
            valueS.IsEnabled = false;

            try
            {
                if (await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted)
                {
                    await Permissions.RequestAsync<Permissions.Camera>();
                }

                // Status is checked again because the request can be denied, and only a granted
                // status opens the scanner.
                if (await Permissions.CheckStatusAsync<Permissions.Camera>() == PermissionStatus.Granted)
                {
                    var scanPage = new ZXingScannerPage(
                        new MobileBarcodeScanningOptions
                        {
                            AutoRotate = false,
                            UseFrontCameraIfAvailable = false,
                            TryHarder = true
                        })
                    {
                        DefaultOverlayTopText = "Align the barcode within the frame",
                        DefaultOverlayBottomText = string.Empty,
                        DefaultOverlayShowFlashButton = true,
                        Title = "掃描",
                    };

                    scanPage.ToolbarItems.Add(new ToolbarItem
                    {
                        Text = "取消",
                        Command = new Command(async () =>
                        {
                            // Scanning stops before the pop so the closing page reports no more
                            // results.
                            scanPage.IsScanning = false;
                            await Navigation.PopAsync();
                        })
                    });

                    await Navigation.PushAsync(scanPage);

                    scanPage.OnScanResult += (result) =>
                    {
                        scanPage.IsScanning = false;

                        // Navigation is wrapped in BeginInvokeOnMainThread so the pop and push run
                        // on the UI thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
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
                // Any exception from the permission calls or the push shows this alert instead of
                // escaping the async void handler.
                await DisplayAlert("警告", "相機權限錯誤", "確定");
            }





            // This runs as soon as the scanner is pushed, not after a scan. The scan callback sets
            // and clears IsBusy itself.
            BVM.IsBusy = false;
            valueS.IsEnabled = true;

        }
    }
}

// Stand-in for ZXing.Net.Mobile.Forms (package ZXing.Net.Mobile.Forms): only the members of the
// scanner page that the "AS" pages call. Nothing in the app reaches those pages, so no camera
// frame is ever handed to it and OnScanResult is never raised.

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }
        public bool UseFrontCameraIfAvailable { get; set; }
        public bool TryHarder { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(ZXing.Result result);

    public class ZXingScannerPage : ContentPage
    {
        public ZXingScannerPage(ZXing.Mobile.MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            Content = customOverlay;
        }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; } = true;
        public string DefaultOverlayTopText { get; set; }
        public string DefaultOverlayBottomText { get; set; }
        public bool DefaultOverlayShowFlashButton { get; set; }
    }
}

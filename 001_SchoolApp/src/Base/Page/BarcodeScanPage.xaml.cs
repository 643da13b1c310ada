/*
 * Hosts a ZXing camera reader set up with options from the caller and hands the first non-empty
 * barcode value it detects to the OnScanResult callback.
 */
using SchoolApp.Base.Services;
using ZXing.Net.Maui;

namespace SchoolApp.Base.Page;

public partial class BarcodeScanPage : ContentPage
{
    public Action<string> OnScanResult;
    public BarcodeScanPage(BarcodeReaderOptions options)
    {
        InitializeComponent();

        barcodeReader.Options = options;
    }

    public void BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        var firstBarcode = e.Results?.FirstOrDefault();
        if (firstBarcode == null)
            return;

        var text = firstBarcode.Value;

        if (!string.IsNullOrEmpty(text))
        {
            // Detection is switched off before the callback runs, so later camera frames stop
            // reporting codes.
            barcodeReader.IsDetecting = false;
            OnScanResult?.Invoke(text);
        }
    }
}

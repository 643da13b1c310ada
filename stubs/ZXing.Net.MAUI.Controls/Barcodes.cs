// Stand-in for ZXing.Net.Maui (packages ZXing.Net.Maui, ZXing.Net.Maui.Controls): the barcode
// reader the app's scan page shows. There is no camera here: the host (the phone stand-in) hands
// a camera frame to CameraBarcodeReaderView.ProcessFrame, which ZXing.Net decodes.

using ZXing.Net.Maui.Readers;

namespace ZXing.Net.Maui
{
    [Flags]
    public enum BarcodeFormat
    {
        Aztec = 1,
        CodaBar = 2,
        Code39 = 4,
        Code93 = 8,
        Code128 = 16,
        DataMatrix = 32,
        Ean8 = 64,
        Ean13 = 128,
        Itf = 256,
        MaxiCode = 512,
        Pdf417 = 1024,
        QrCode = 2048,
        Rss14 = 4096,
        RssExpanded = 8192,
        UpcA = 16384,
        UpcE = 32768,
        UpcEanExtension = 65536
    }

    public class BarcodeReaderOptions
    {
        public bool AutoRotate { get; init; }
        public bool TryHarder { get; init; }
        public bool TryInverted { get; init; }
        public BarcodeFormat Formats { get; init; }
        public bool Multiple { get; init; }
    }

    public class BarcodeResult
    {
        public BarcodeResult(string value, BarcodeFormat format, byte[] raw)
        {
            Value = value;
            Format = format;
            Raw = raw;
        }

        public string Value { get; }
        public BarcodeFormat Format { get; }
        public byte[] Raw { get; }
    }

    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results)
        {
            Results = results;
        }

        public BarcodeResult[] Results { get; }
    }
}

namespace ZXing.Net.Maui.Readers
{
    /// <summary>Decodes frames with ZXing.Net's reader, as the options ask.</summary>
    public class ZXingBarcodeReader
    {
        static readonly (ZXing.Net.Maui.BarcodeFormat Maui, ZXing.BarcodeFormat ZXing)[] FormatMap =
        {
            (ZXing.Net.Maui.BarcodeFormat.Aztec, ZXing.BarcodeFormat.AZTEC),
            (ZXing.Net.Maui.BarcodeFormat.CodaBar, ZXing.BarcodeFormat.CODABAR),
            (ZXing.Net.Maui.BarcodeFormat.Code39, ZXing.BarcodeFormat.CODE_39),
            (ZXing.Net.Maui.BarcodeFormat.Code93, ZXing.BarcodeFormat.CODE_93),
            (ZXing.Net.Maui.BarcodeFormat.Code128, ZXing.BarcodeFormat.CODE_128),
            (ZXing.Net.Maui.BarcodeFormat.DataMatrix, ZXing.BarcodeFormat.DATA_MATRIX),
            (ZXing.Net.Maui.BarcodeFormat.Ean8, ZXing.BarcodeFormat.EAN_8),
            (ZXing.Net.Maui.BarcodeFormat.Ean13, ZXing.BarcodeFormat.EAN_13),
            (ZXing.Net.Maui.BarcodeFormat.Itf, ZXing.BarcodeFormat.ITF),
            (ZXing.Net.Maui.BarcodeFormat.MaxiCode, ZXing.BarcodeFormat.MAXICODE),
            (ZXing.Net.Maui.BarcodeFormat.Pdf417, ZXing.BarcodeFormat.PDF_417),
            (ZXing.Net.Maui.BarcodeFormat.QrCode, ZXing.BarcodeFormat.QR_CODE),
            (ZXing.Net.Maui.BarcodeFormat.Rss14, ZXing.BarcodeFormat.RSS_14),
            (ZXing.Net.Maui.BarcodeFormat.RssExpanded, ZXing.BarcodeFormat.RSS_EXPANDED),
            (ZXing.Net.Maui.BarcodeFormat.UpcA, ZXing.BarcodeFormat.UPC_A),
            (ZXing.Net.Maui.BarcodeFormat.UpcE, ZXing.BarcodeFormat.UPC_E),
            (ZXing.Net.Maui.BarcodeFormat.UpcEanExtension, ZXing.BarcodeFormat.UPC_EAN_EXTENSION)
        };

        public ZXing.Net.Maui.BarcodeResult[] Decode(ZXing.Net.Maui.BarcodeReaderOptions options, byte[] pixels, int width, int height, ZXing.RGBLuminanceSource.BitmapFormat pixelFormat)
        {
            options ??= new ZXing.Net.Maui.BarcodeReaderOptions();
            var reader = new ZXing.BarcodeReaderGeneric
            {
                AutoRotate = options.AutoRotate
            };
            reader.Options.TryHarder = options.TryHarder;
            reader.Options.TryInverted = options.TryInverted;
            // No formats asked for means every format.
            if (options.Formats != 0)
                reader.Options.PossibleFormats = FormatMap.Where(x => options.Formats.HasFlag(x.Maui)).Select(x => x.ZXing).ToList();

            var results = options.Multiple
                ? reader.DecodeMultiple(pixels, width, height, pixelFormat)
                : new[] { reader.Decode(pixels, width, height, pixelFormat) };

            return (results ?? Array.Empty<ZXing.Result>())
                .Where(x => x != null)
                .Select(x => new ZXing.Net.Maui.BarcodeResult(x.Text, FormatMap.FirstOrDefault(f => f.ZXing == x.BarcodeFormat).Maui, x.RawBytes))
                .ToArray();
        }
    }
}

namespace ZXing.Net.Maui.Controls
{
    using ZXing.Net.Maui;

    public class CameraBarcodeReaderView : View
    {
        public static readonly BindableProperty OptionsProperty = BindableProperty.Create(nameof(Options), typeof(BarcodeReaderOptions), typeof(CameraBarcodeReaderView), new BarcodeReaderOptions());

        public static readonly BindableProperty IsDetectingProperty = BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);

        /// <summary>
        /// IsTorchOn is kept but lights nothing, since this stub has no camera; in ZXing.Net.Maui
        /// setting it switches the device's torch.
        /// </summary>
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(CameraBarcodeReaderView), false);

        readonly ZXingBarcodeReader _Reader = new ZXingBarcodeReader();

        public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

        public BarcodeReaderOptions Options
        {
            get => (BarcodeReaderOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public bool IsDetecting
        {
            get => (bool)GetValue(IsDetectingProperty);
            set => SetValue(IsDetectingProperty, value);
        }

        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        /// <summary>
        /// A camera frame from the host: decoded while detection is on; the codes found are raised
        /// with BarcodesDetected and returned.
        /// </summary>
        public BarcodeResult[] ProcessFrame(byte[] pixels, int width, int height, RGBLuminanceSource.BitmapFormat pixelFormat)
        {
            if (!IsDetecting)
                return Array.Empty<BarcodeResult>();
            var results = _Reader.Decode(Options, pixels, width, height, pixelFormat);
            if (results.Length > 0)
                BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(results));
            return results;
        }
    }

    public static class CameraViewExtensions
    {
        /// <summary>The set-up call for MauiProgram; the reader view needs no platform handler here.</summary>
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder)
        {
            // The builder comes back unchanged; the library's version registers the platform
            // handlers the camera reader views need.
            return builder;
        }
    }
}

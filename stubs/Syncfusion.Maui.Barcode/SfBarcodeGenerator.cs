// Stand-in for Syncfusion.Maui.Barcode's SfBarcodeGenerator and QRCode: encodes Value with ZXing.Net in the
// chosen symbology and shows the code as a PNG image.
using System.IO.Compression;
using Microsoft.Maui.Controls;
using ZXing;
using ZXing.Common;

namespace Syncfusion.Maui.Barcode
{
    public abstract class SymbologyBase : BindableObject
    {
        internal abstract BarcodeFormat Format { get; }
    }

    public class QRCode : SymbologyBase
    {
        internal override BarcodeFormat Format => BarcodeFormat.QR_CODE;
    }

    public class SfBarcodeGenerator : Image
    {
        const int ModuleSize = 256;

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(SfBarcodeGenerator), null, propertyChanged: Redraw);

        public static readonly BindableProperty SymbologyProperty =
            BindableProperty.Create(nameof(Symbology), typeof(SymbologyBase), typeof(SfBarcodeGenerator), null, propertyChanged: Redraw);

        /// <summary>
        /// ShowText is stored but nothing reads it, so no text is ever drawn under the code,
        /// whereas Syncfusion's control shows Value as text beneath the barcode while ShowText is
        /// true.
        /// </summary>
        public static readonly BindableProperty ShowTextProperty =
            BindableProperty.Create(nameof(ShowText), typeof(bool), typeof(SfBarcodeGenerator), true);

        public SfBarcodeGenerator()
        {
            Aspect = Microsoft.Maui.Aspect.AspectFit;
        }

        public string Value { get => (string)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public SymbologyBase Symbology { get => (SymbologyBase)GetValue(SymbologyProperty); set => SetValue(SymbologyProperty, value); }

        public bool ShowText { get => (bool)GetValue(ShowTextProperty); set => SetValue(ShowTextProperty, value); }

        static void Redraw(BindableObject bindable, object oldValue, object newValue) => ((SfBarcodeGenerator)bindable).Redraw();

        void Redraw()
        {
            if (string.IsNullOrEmpty(Value))
            {
                Source = null;
                return;
            }
            var format = Symbology?.Format ?? BarcodeFormat.QR_CODE;
            var matrix = new MultiFormatWriter().encode(Value, format, ModuleSize, ModuleSize);
            var png = EncodePng(matrix);
            Source = ImageSource.FromStream(() => new MemoryStream(png));
        }

        /// <summary>Writes the matrix as an 8-bit greyscale PNG: set modules black, the rest white.</summary>
        static byte[] EncodePng(BitMatrix matrix)
        {
            int width = matrix.Width, height = matrix.Height;
            var raw = new byte[(width + 1) * height];
            for (int y = 0; y < height; y++)
            {
                int row = y * (width + 1);
                raw[row] = 0;
                for (int x = 0; x < width; x++)
                    raw[row + 1 + x] = matrix[x, y] ? (byte)0 : (byte)255;
            }
            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal, true))
                    zlib.Write(raw, 0, raw.Length);
                compressed = buffer.ToArray();
            }

            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed);
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void WriteInt(byte[] target, int offset, int value)
        {
            target[offset] = (byte)(value >> 24);
            target[offset + 1] = (byte)(value >> 16);
            target[offset + 2] = (byte)(value >> 8);
            target[offset + 3] = (byte)value;
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var length = new byte[4];
            WriteInt(length, 0, data.Length);
            stream.Write(length);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
                body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            stream.Write(body);
            var crc = new byte[4];
            WriteInt(crc, 0, (int)Crc32(body));
            stream.Write(crc);
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}

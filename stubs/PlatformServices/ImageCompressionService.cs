// Stand-in for the Android ImageCompressionService (001_SchoolApp/src/Platforms/Services/ImageCompressionService.cs),
// which re-encodes with Android's Bitmap: here SkiaSharp decodes the image and encodes it as JPEG.
using System.IO;
using SchoolApp.Base.Services;
using SkiaSharp;

namespace SchoolApp.Platforms.Services
{
    public class ImageCompressionService : IImageCompressionService
    {
        /// <summary>
        /// The output is always JPEG, whatever the input format. compressionPercentage is the JPEG
        /// quality, from 0 to 100.
        /// </summary>
        public byte[] CompressImage(byte[] imageData, int compressionPercentage)
        {
            using (SKBitmap bitmap = SKBitmap.Decode(imageData))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Encode(stream, SKEncodedImageFormat.Jpeg, compressionPercentage);
                return stream.ToArray();
            }
        }
    }
}

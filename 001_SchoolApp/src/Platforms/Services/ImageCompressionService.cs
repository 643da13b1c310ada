/*
 * Decodes image bytes into an Android bitmap and re-encodes them as JPEG whatever the input
 * format, passing compressionPercentage as the JPEG quality from 0 to 100, where lower gives
 * smaller output.
 */
using System.IO;
using SchoolApp.Base.Services;
using Android.Graphics;

namespace SchoolApp.Platforms.Services
{
    public class ImageCompressionService : IImageCompressionService
    {
        public byte[] CompressImage(byte[] imageData, int compressionPercentage)
        {
            Bitmap Bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            using (MemoryStream stream = new MemoryStream())
            {
                Bitmap.Compress(Bitmap.CompressFormat.Jpeg, compressionPercentage, stream);
                byte[] bitmapData = stream.ToArray();
                return bitmapData;
            }
        }
    }
}

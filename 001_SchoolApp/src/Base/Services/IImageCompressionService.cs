/*
 * Compresses raw image bytes by a given percentage, returning the result as bytes.
 */
namespace SchoolApp.Base.Services
{
    public interface IImageCompressionService
    {
        byte[] CompressImage(byte[] imageData, int compressionPercentage);
    }
}

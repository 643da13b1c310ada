/*
 * Names two download kinds, separating general files from photos.
 */
namespace SchoolApp.Base.Helpers
{
    public enum DownloadFileType
    {
        File,
        Photo
    }
}

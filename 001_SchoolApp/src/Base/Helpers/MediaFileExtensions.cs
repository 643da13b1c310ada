/*
 * Builds a file name from a picked media file: its name without extension, or defaultName when
 * that is null, then a dot and its Extension. For example, a null name with default "photo" and
 * extension "jpg" gives "photo.jpg".
 */
using NativeMedia;

namespace SchoolApp.Base.Helpers
{
    public static class MediaFileExtensions
    {
        public static string GetFileName(this IMediaFile file, string defaultName)
        {
            var ext = GetExtension(file);           
            return (file.NameWithoutExtension ?? defaultName) + ext;
        }

        public static string GetExtension(this IMediaFile file) => "." + file.Extension;
    }
}

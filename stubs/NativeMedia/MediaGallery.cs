// Stand-in for NativeMedia (package Xamarin.MediaGallery): picking pictures and videos from the
// device's gallery. The gallery is the host's (the phone stand-in's): it sets PickHandler to
// answer a pick with the paths of the files the user chose; with no handler set, a pick ends as
// a cancelled one (null).


namespace NativeMedia
{
    public enum MediaFileType
    {
        Image,
        Video
    }

    public class MediaPickRequest
    {
        public MediaPickRequest(int selectionLimit = 1, params MediaFileType[] types)
        {
            SelectionLimit = selectionLimit > 0 ? selectionLimit : 1;
            Types = types == null || types.Length == 0 ? new[] { MediaFileType.Image, MediaFileType.Video } : types;
        }

        public int SelectionLimit { get; }
        public MediaFileType[] Types { get; }
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
        public bool UseCreateChooser { get; set; }
        public string Title { get; set; }
    }

    public interface IMediaFile : IDisposable
    {
        string NameWithoutExtension { get; }
        string Extension { get; }
        string ContentType { get; }
        MediaFileType? Type { get; }
        Task<Stream> OpenReadAsync();
    }

    public interface IMediaPickResult
    {
        IEnumerable<IMediaFile> Files { get; }
        bool HasSelected { get; }
    }

    class MediaPickResult : IMediaPickResult
    {
        public MediaPickResult(IEnumerable<IMediaFile> files)
        {
            Files = files;
        }

        public IEnumerable<IMediaFile> Files { get; }
        public bool HasSelected => Files?.Any() == true;
    }

    /// <summary>A picked file on disk.</summary>
    class MediaFile : IMediaFile
    {
        readonly string _Path;

        public MediaFile(string path)
        {
            _Path = path;
            NameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(path);
            Extension = System.IO.Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
            ContentType = ContentTypeOf(Extension);
            Type = ContentType.StartsWith("image/") ? MediaFileType.Image : ContentType.StartsWith("video/") ? MediaFileType.Video : null;
        }

        public string NameWithoutExtension { get; }
        public string Extension { get; }
        public string ContentType { get; }
        public MediaFileType? Type { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(_Path));

        public void Dispose()
        {
        }

        static string ContentTypeOf(string extension) => extension switch
        {
            "jpg" or "jpeg" => "image/jpeg",
            "png" => "image/png",
            "gif" => "image/gif",
            "bmp" => "image/bmp",
            "webp" => "image/webp",
            "heic" => "image/heic",
            "mp4" or "m4v" => "video/mp4",
            "mov" => "video/quicktime",
            "3gp" => "video/3gpp",
            "webm" => "video/webm",
            "avi" => "video/x-msvideo",
            _ => "application/octet-stream"
        };
    }

    public static class MediaGallery
    {
        /// <summary>
        /// The gallery's picker, set by the host: gets the request and answers the paths of the
        /// chosen files, or null when the user cancels.
        /// </summary>
        public static Func<MediaPickRequest, CancellationToken, Task<IEnumerable<string>>> PickHandler { get; set; }

        public static async Task<IMediaPickResult> PickAsync(MediaPickRequest request, CancellationToken token = default)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            var handler = PickHandler;
            if (handler == null)
                return null;
            var paths = await handler(request, token);
            token.ThrowIfCancellationRequested();
            if (paths == null)
                return null;
            // Only files of the asked types count, up to the selection limit.
            var files = paths.Select(x => new MediaFile(x))
                .Where(x => x.Type != null && request.Types.Contains(x.Type.Value))
                .Take(request.SelectionLimit)
                .ToList<IMediaFile>();
            return new MediaPickResult(files);
        }
    }
}

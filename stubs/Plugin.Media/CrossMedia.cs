// Stand-in for Plugin.Media (package Xam.Plugin.Media): taking a photo and picking photos. The
// camera and the gallery are the host's (the phone stand-in's): it sets TakePhotoHandler and
// PickPhotosHandler to answer with the path of the photo(s); with no handler set, the camera or
// the gallery counts as not supported.

using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly Lazy<IMedia> _Current = new Lazy<IMedia>(() => new MediaImplementation());

        public static IMedia Current => _Current.Value;

    }

    public class MediaImplementation : IMedia
    {
        /// <summary>The host's camera: answers the path of the photo taken, or null when cancelled.</summary>
        public static Func<StoreCameraMediaOptions, Task<string>> TakePhotoHandler { get; set; }

        /// <summary>The host's gallery: answers the paths of the photos chosen (one unless multiple), or null when cancelled.</summary>
        public static Func<PickMediaOptions, bool, Task<IEnumerable<string>>> PickPhotosHandler { get; set; }

        public bool IsCameraAvailable => TakePhotoHandler != null;
        public bool IsTakePhotoSupported => TakePhotoHandler != null;
        public bool IsPickPhotoSupported => PickPhotosHandler != null;

        public Task<bool> Initialize() => Task.FromResult(true);

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var handler = TakePhotoHandler ?? throw new NotSupportedException("No camera");
            var path = await handler(options);
            return path == null ? null : new MediaFile(path);
        }

        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var handler = PickPhotosHandler ?? throw new NotSupportedException("No gallery");
            var paths = await handler(options, false);
            var path = paths?.FirstOrDefault();
            return path == null ? null : new MediaFile(path);
        }

        public async Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null, MultiPickerOptions pickerOptions = null)
        {
            var handler = PickPhotosHandler ?? throw new NotSupportedException("No gallery");
            var paths = await handler(options, true);
            return paths?.Select(x => new MediaFile(x)).ToList();
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int? MaxWidthHeight { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MultiPickerOptions
    {
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null, MultiPickerOptions pickerOptions = null);
    }

    /// <summary>A photo file on disk.</summary>
    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        /// <summary>The photo's bytes; the host hands photos already upright, so nothing is turned.</summary>
        public Stream GetStreamWithImageRotatedForExternalStorage() => GetStream();

        public void Dispose()
        {
        }
    }
}

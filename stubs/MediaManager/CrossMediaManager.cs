// Stand-in for MediaManager (package Plugin.MediaManager / Plugin.MediaManager.Forms): the
// extractor that takes a preview frame from a video. No video decoder is here: the host (the phone
// stand-in) may set FrameHandler to give the frame as encoded picture bytes; without one no frame
// is found (null), and the app shows its grey placeholder.

using MediaManager.Library;
using MediaManager.Media;

namespace MediaManager
{
    public static class CrossMediaManager
    {
        static readonly Lazy<IMediaManager> _Current = new Lazy<IMediaManager>(() => new MediaManagerImplementation());

        public static IMediaManager Current => _Current.Value;
    }

    public interface IMediaManager
    {
        IMediaExtractor Extractor { get; }
    }

    class MediaManagerImplementation : IMediaManager
    {
        public IMediaExtractor Extractor { get; } = new MediaExtractor();
    }
}

namespace MediaManager.Library
{
    public interface IMediaItem
    {
        string MediaUri { get; }
        string FileName { get; }
    }

    public class MediaItem : IMediaItem
    {
        public MediaItem(string uri)
        {
            MediaUri = uri;
            FileName = string.IsNullOrEmpty(uri) ? null : Path.GetFileName(uri.Split('?')[0]);
        }

        public string MediaUri { get; }
        public string FileName { get; }
    }
}

namespace MediaManager.Media
{
    using MediaManager.Library;

    public interface IMediaExtractor
    {
        Task<IMediaItem> CreateMediaItem(string url);
        Task<object> GetVideoFrame(IMediaItem mediaItem, TimeSpan timeFromStart);
    }

    public class MediaExtractor : IMediaExtractor
    {
        /// <summary>The host's decoder: the frame at a time of a video (by its uri) as encoded picture bytes, or null.</summary>
        public static Func<string, TimeSpan, Task<byte[]>> FrameHandler { get; set; }

        public Task<IMediaItem> CreateMediaItem(string url)
        {
            if (string.IsNullOrEmpty(url))
                throw new ArgumentNullException(nameof(url));
            return Task.FromResult<IMediaItem>(new MediaItem(url));
        }

        public async Task<object> GetVideoFrame(IMediaItem mediaItem, TimeSpan timeFromStart)
        {
            var handler = FrameHandler;
            if (handler == null)
                return null;
            return await handler(mediaItem.MediaUri, timeFromStart);
        }
    }
}

namespace MediaManager.Forms
{
    public static class ImageSourceExtensions
    {
        /// <summary>A frame (encoded picture bytes) as a MAUI image source; null stays null.</summary>
        public static ImageSource ToImageSource(this object frame)
        {
            if (frame is byte[] bytes)
                return ImageSource.FromStream(() => new MemoryStream(bytes));
            return frame as ImageSource;
        }
    }
}

// Stand-in for CommunityToolkit.Maui.MediaElement (package CommunityToolkit.Maui.MediaElement):
// the video player view. No video is decoded here: the view keeps its source and settings and
// its playing state, which the host (the phone stand-in) shows.

using CommunityToolkit.Maui.Core.Primitives;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui
{
    public static class MediaElementAppBuilderExtensions
    {
        /// <summary>The set-up call for MauiProgram; the player view needs no handler here.</summary>
        public static MauiAppBuilder UseMauiCommunityToolkitMediaElement(this MauiAppBuilder builder)
        {
            // This stub returns the builder unchanged, while the real call also registers the
            // platform handler that draws and plays the video.
            return builder;
        }
    }
}

namespace CommunityToolkit.Maui.Core.Primitives
{
    public enum MediaElementState
    {
        None,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
        Failed
    }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>What a MediaElement plays: a web address or a file.</summary>
    [System.ComponentModel.TypeConverter(typeof(MediaSourceConverter))]
    public abstract class MediaSource
    {
        public static MediaSource FromUri(string uri) => uri == null ? null : new UriMediaSource { Uri = new Uri(uri) };

        public static MediaSource FromFile(string path) => path == null ? null : new FileMediaSource { Path = path };

        /// <summary>An absolute http(s) address becomes a web source, anything else a file.</summary>
        public static implicit operator MediaSource(string source)
        {
            if (source == null)
                return null;
            return Uri.TryCreate(source, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                ? new UriMediaSource { Uri = uri }
                : FromFile(source);
        }
    }

    public class UriMediaSource : MediaSource
    {
        public Uri Uri { get; set; }

        public override string ToString() => Uri?.ToString();
    }

    public class FileMediaSource : MediaSource
    {
        public string Path { get; set; }

        public override string ToString() => Path;
    }

    public class MediaSourceConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) => (MediaSource)(value as string);
    }

    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement), null, propertyChanged: OnSourceChanged);

        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(MediaElement), Aspect.AspectFit);

        public static readonly BindableProperty ShouldAutoPlayProperty = BindableProperty.Create(nameof(ShouldAutoPlay), typeof(bool), typeof(MediaElement), false);

        public static readonly BindableProperty ShouldShowPlaybackControlsProperty = BindableProperty.Create(nameof(ShouldShowPlaybackControls), typeof(bool), typeof(MediaElement), true);

        public static readonly BindableProperty CurrentStateProperty = BindableProperty.Create(nameof(CurrentState), typeof(MediaElementState), typeof(MediaElement), MediaElementState.None);

        public MediaSource Source
        {
            get => (MediaSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public bool ShouldAutoPlay
        {
            get => (bool)GetValue(ShouldAutoPlayProperty);
            set => SetValue(ShouldAutoPlayProperty, value);
        }

        public bool ShouldShowPlaybackControls
        {
            get => (bool)GetValue(ShouldShowPlaybackControlsProperty);
            set => SetValue(ShouldShowPlaybackControlsProperty, value);
        }

        /// <summary>Playing once a source is set with auto play on; stopped otherwise.</summary>
        public MediaElementState CurrentState
        {
            get => (MediaElementState)GetValue(CurrentStateProperty);
            private set => SetValue(CurrentStateProperty, value);
        }

        static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var element = (MediaElement)bindable;
            // The state comes at once from the source and ShouldAutoPlay alone, with no Opening or
            // Buffering step and no later change. The real player moves through its states as the
            // platform reports them.
            element.CurrentState = newValue == null ? MediaElementState.None : element.ShouldAutoPlay ? MediaElementState.Playing : MediaElementState.Stopped;
        }
    }
}

// Stand-in for FFImageLoading (package FFImageLoading.Compat.Maui): CachedImage is MAUI's Image
// with the extra settings the app's XAML and code set. Loading and caching are left to MAUI's
// own image sources; the settings and transformations are kept on the control.

using FFImageLoading.Work;

namespace FFImageLoading.Maui
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty FadeAnimationEnabledProperty = BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool), typeof(CachedImage), true);

        public static readonly BindableProperty CacheDurationProperty = BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage), null);

        public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage), null);

        /// <summary>Decode the picture at the size of the view rather than at full size.</summary>
        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        /// <summary>Fade the picture in once it is loaded.</summary>
        public bool FadeAnimationEnabled
        {
            get => (bool)GetValue(FadeAnimationEnabledProperty);
            set => SetValue(FadeAnimationEnabledProperty, value);
        }

        /// <summary>How long the loaded picture is kept in the cache.</summary>
        public TimeSpan? CacheDuration
        {
            get => (TimeSpan?)GetValue(CacheDurationProperty);
            set => SetValue(CacheDurationProperty, value);
        }

        /// <summary>The transformations applied to the picture, in order.</summary>
        public List<ITransformation> Transformations
        {
            get => (List<ITransformation>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }
    }
}

namespace FFImageLoading.Work
{
    /// <summary>A change made to a picture after it is loaded.</summary>
    public interface ITransformation
    {
        /// <summary>A key naming the transformation and its settings (part of the cache key).</summary>
        string Key { get; }
    }
}

namespace FFImageLoading.Transformations
{
    using FFImageLoading.Work;

    /// <summary>Tints a picture with one colour (0..255 channels).</summary>
    public class TintTransformation : ITransformation
    {
        public TintTransformation(int r, int g, int b, int a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public int A { get; set; }

        /// <summary>Paint every visible pixel with the tint instead of blending.</summary>
        public bool EnableSolidColor { get; set; }

        public string Key => $"TintTransformation,R={R},G={G},B={B},A={A},EnableSolidColor={EnableSolidColor}";
    }
}

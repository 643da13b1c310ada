// Stand-in for FFImageLoading (package FFImageLoading.Compat.Svg.Maui): SvgCachedImage, a
// CachedImage whose source is an SVG picture.

namespace FFImageLoading.Svg.Maui
{
    public class SvgCachedImage : FFImageLoading.Maui.CachedImage
    {
    }
}

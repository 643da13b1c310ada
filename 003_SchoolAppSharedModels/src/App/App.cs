/*
 * Enums naming the app's display choices (layout style, icon font and background, button text
 * font, text case and video player), each member with an explicit number.
 */
using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Shared.Models.App
{
    public enum AppStyleType
    {
        /// <summary>
        /// Zero is the value any unset field of this type holds, so Flat is the default style.
        /// </summary>
        Flat = 0,
        Card = 1
    }

    public enum IconFontType
    {
        Light = 0,
        Reqular = 1,
        Solid = 2,
        Duotone = 3
    }

    public enum IconBackgroundType
    {
        None = 0,
        Square = 1,
        Circle = 2,
        Blot = 3,
    }

    public enum ButtonTextFontType
    {
        SubheaderFont = 0,
        HeaderFont = 1
    }

    public enum TextTransformType
    {
        Normal = 0,
        Uppercase = 1,
    }

    public enum VideoPlayerType
    {
        VideoPlayer = 0,
        WebView = 1,
        ExternalBrowser = 2,
    }
}

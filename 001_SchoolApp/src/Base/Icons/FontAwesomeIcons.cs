/*
 * Holds Font Awesome glyph code points as single-character string constants, grouped into several
 * static classes. A constant renders as the intended icon only when the label showing it uses the
 * matching icon font family.
 */
namespace SchoolApp.Base.Icons
{
    // Glyph code points of the Font Awesome fonts the app registers (FASolidFontFamily,
    // FAMediumFontFamily...), named as the XAML refers to them.

    public static class FontAwesomeIcons
    {
        public const string ArrowLeft = "\uf060";
        public const string Filter = "\uf0b0";
    }

    public static class FontAwesomeSolidIcon
    {
        /// <summary>
        /// Same code point as FontAwesomeIcons.ArrowLeft. The glyph shown depends on the font
        /// family of the label using it.
        /// </summary>
        public const string ArrowLeft = "\uf060";
        public const string Book = "\uf02d";
        public const string FileUpload = "\uf574";
        public const string Heart = "\uf004";
        public const string LocationPin = "\uf041";
        public const string Plus = "\uf067";
        public const string User = "\uf007";
    }

    public static class FASolid
    {
        public const string ArrowUpRightFromSquare = "\uf08e";
    }

    public static class FAMedium
    {
        public const string Xmark = "\uf00d";
    }

    public static class FAIconsRound
    {
        public const string ChevronRight = "\uf054";
    }

    public static class IconFont
    {
        public const string FileLines = "\uf15c";
    }

    public static class IconFont6
    {
        public const string CloudUpload = "\uf0ee";
    }
}

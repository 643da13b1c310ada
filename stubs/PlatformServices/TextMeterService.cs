// Stand-in for the Android TextMeterService (001_SchoolApp/src/Platforms/Services/TextMeterService.cs),
// which measures with Android's text paint: here the size is worked out from average glyph metrics.
using System;
using SchoolApp.Base.Services;

namespace SchoolApp.Platforms.Services
{
    public class TextMeterService : ITextMeterService
    {
        /// <summary>
        /// Average glyph width and line height, as parts of the font size.
        /// </summary>
        private const double CharWidthFactor = 0.55;
        private const double LineHeightFactor = 1.2;

        /// <summary>
        /// The width is the single-line width (not capped to width); the height is rows times the
        /// line height, plus 3, where rows come from wrapping the text to width. Null or empty text
        /// gives null.
        /// </summary>
        public TextSize MeasureTextSize(string text, double width, double fontSize, string fontName = null)
        {
            if (!string.IsNullOrEmpty(text))
            {
                double textWidth = text.Length * fontSize * CharWidthFactor;

                int numberOfRows = width > 0 ? Math.Max(1, (int)Math.Ceiling(textWidth / width)) : 1;

                double height = numberOfRows * fontSize * LineHeightFactor + 3;

                return new TextSize(textWidth, height);
            }

            return null;
        }
    }
}

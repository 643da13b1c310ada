/*
 * Estimates the size of a string drawn with an Android TextPaint. It counts how many rows the text
 * wraps into at a given width and multiplies that by the height of one line.
 */
using Android.Graphics;
using Android.Text;
using SchoolApp.Base.Services;

namespace SchoolApp.Platforms.Services
{
    public class TextMeterService : ITextMeterService
    {
        Typeface textTypeface;

        public TextSize MeasureTextSize(string text, double width, double fontSize, string fontName = null)
        {
            if (!string.IsNullOrEmpty(text))
            {
                TextPaint paint = new TextPaint(PaintFlags.AntiAlias | PaintFlags.SubpixelText);
                paint.TextSize = (float)fontSize;
                paint.SetTypeface(GetTypeface(fontName));

                int numberOfRows = 0;

                int index = 0;
                int max = text.Length;

                while (index < max)
                {
                    // BreakText returns how many characters from index fit in width: 25 characters
                    // with 10 fitting per row give rows of 10, 10 and 5, so numberOfRows is 3.
                    index += paint.BreakText(text, index, max, true, (float)width, null);
                    numberOfRows++;
                }

                Rect rect = new Rect();
                paint.GetTextBounds(text, 0, max, rect);

                double height = numberOfRows * (double)rect.Height() + 3;

                return new TextSize(rect.Width(), height);
            }

            return null;
        }

        Typeface GetTypeface(string fontName)
        {
            if (fontName == null)
                return Typeface.Default;

            // The typeface made for the first non-null name is kept and returned for every later
            // non-null name.
            if (textTypeface == null)
                textTypeface = Typeface.Create(fontName, TypefaceStyle.Normal);
            
            return textTypeface;
        }
    }
}

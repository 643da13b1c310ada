/*
 * Measures a string's size at a given width and font size; the font name is optional.
 */
namespace SchoolApp.Base.Services
{
    public interface ITextMeterService
    {
        TextSize MeasureTextSize(string text, double width, double fontSize, string fontName = null);
    }
}

/*
 * Maps a nullable attendance flag to display text: null gives an empty string, while true and
 * false each give a fixed Ukrainian word.
 */
namespace SchoolApp.Base.Converters
{
    public class LessonIsPresentConverter : ValueConverterBase<bool?, string>
    {
        protected override string Convert(bool? value, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!value.HasValue)
                return "";

            if (value == true)
                return "Присутній";

            return "Відсутній";
        }
    }
}

using SchoolApp.Models;
using System.Globalization;

namespace SchoolApp.Base.Converters
{
    /// <summary>
    /// Конвертер, который переводит присутствие из IPresent, в иконку
    /// </summary>
    public class LessonIsPresentToIconConverter : ValueConverterBase<object, string>
    {
        /// <summary>
        /// Null, or any value that does not implement IPresent, gives an empty string.
        /// </summary>
        protected override string Convert(object value, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (value is IPresent item)
                {
                    // Null is tested first because the check below treats null like false and
                    // would show the cancel icon.
                    if (item.IsPresent == null) return "\uF0C8"; // Данные не взяты с сервера

                    // Если урок был подтвержден
                    return item.IsPresent == true
                        // Если задержался больше, чем указано в школе то вернуть иконку про задержку
                        ? item.LatenessTime > 0
                            // Иконка про задержку
                            ? "\uF0C8" 
                            // Иконка подтверждения
                            : "\uF14A" 
                        : "\uF146"; // Иконка отмены
                }
            }

            return "";
        }
    }
}

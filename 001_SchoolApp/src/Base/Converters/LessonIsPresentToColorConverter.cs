using SchoolApp.Models;
using System.Globalization;

namespace SchoolApp.Base.Converters
{
    /// <summary>
    /// Конвертер, который переводит присутствие из IPresent, в цвет
    /// </summary>
    public class LessonIsPresentToColorConverter : ValueConverterBase<object, string>
    {
        /// <summary>
        /// Null, or any value that is not IPresent, gives white, the same as unknown presence.
        /// </summary>
        protected override string Convert(object value, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (value is IPresent item)
                {
                    // Checked first because the check below treats null as unconfirmed. For a
                    // confirmed lesson lateness beats online, so a late online lesson is yellow.
                    if (item.IsPresent == null) return "#ffffff"; // По умолчанию

                    // Если урок был подтвержден
                    return item.IsPresent == true
                        // Если задержался больше, чем указано в школе то вернуть цвет про задержку
                        ? item.LatenessTime > 0
                            // Желтый - задержался
                            ? "#f3ca06"
                            // Урок подтвержден
                            : item.IsOnline == true 
                                // Синий - урок онлайн
                                ? "#2F80E7"
                                // Зеленый - урок не онлайн
                                : "#2b957a"

                        // Если урок не подтвержден
                        : item.IsOnline == true
                            ? "#2F80E7" // Синий - урок онлайн
                            : "#ec2121"; // Красный - урок не подтвержден
                }
            }

            return "#ffffff";
        }
    }
}

/*
 * Shortens text for a message preview: null, non-string, blank and whitespace-only values become
 * an empty string, and text longer than MaxLength is cut and suffixed with "..."; ConvertBack
 * returns its input unchanged.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace SchoolApp.Base.Converters
{
    public class MessagePreviewTrimmerConverter : IValueConverter
    {
        /// <summary>
        /// With the default 50, a 60-character message becomes its first 50 characters plus "...",
        /// 53 in all, while a 50-character one is returned whole.
        /// </summary>
        public int MaxLength { get; set; } = 50; // 기본 최대 길이

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text)
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return "";
                }

                // MaxLength보다 길면 잘라내고 "..." 추가
                return text.Length > MaxLength ? text.Substring(0, MaxLength) + "..." : text;
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

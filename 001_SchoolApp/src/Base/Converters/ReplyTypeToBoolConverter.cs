/*
 * Tells whether a MessageType matches the kind named in the converter parameter, with "media"
 * accepting both Photo and Video; a value that is not a MessageType gives false, and ConvertBack
 * returns its input unchanged.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using SchoolApp.Shared.Models;

namespace SchoolApp.Base.Converters
{
    public class ReplyTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not MessageType type)
                return false;

            // The parameter is lowered with the invariant culture, so "Photo" and "PHOTO" both
            // match; a null parameter or an unknown name reaches the default arm and yields false.
            var param = parameter?.ToString()?.ToLowerInvariant();

            return param switch
            {
                "text"  => type == MessageType.Text,
                "photo" => type == MessageType.Photo,
                "video" => type == MessageType.Video,
                "file"  => type == MessageType.File,
                "media" => type == MessageType.Photo || type == MessageType.Video,
                _       => false
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value;
    }
}

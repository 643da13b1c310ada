/*
 * Holds one text in several locales and returns the best match for a requested locale. When no
 * value has that locale it tries the fixed default, then takes whatever value is stored first.
 */
using System.Linq;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models.App
{
    public class AppLocalizableString
    {
        public const string DEFAULT_LOCALE = "ua";

        public AppLocalizableString()
        {

        }
        /// <summary>
        /// Fills Values with three entries tagged "uk", "ru" and "en-GB", in that order. The order
        /// matters because the last fallback in GetTranslation takes the first entry.
        /// </summary>
        public AppLocalizableString(string uaText, string ruText, string enText)
        {
            Values = new List<AppLocalizableStringValue>()
            {
                new AppLocalizableStringValue()
                {
                     Locale = "uk",
                     Value = uaText
                },
                new AppLocalizableStringValue()
                {
                    Locale = "ru",
                    Value = ruText
                },
                new AppLocalizableStringValue()
                {
                    Locale = "en-GB",
                    Value = enText
                }
            };
        }
        public List<AppLocalizableStringValue> Values { get; set; }


        /// <summary>
        /// SingleOrDefault throws InvalidOperationException when two values share the locale being
        /// looked up, so locales in Values must be unique. A null or empty Values gives null rather
        /// than an error.
        /// </summary>
        public string GetTranslation(string locale)
        {
            var translation = Values?.SingleOrDefault(x => x.Locale == locale);
            if (translation == null)
            {
                translation = Values?.SingleOrDefault(x => x.Locale == DEFAULT_LOCALE);
                if (translation == null)
                {
                    translation = Values?.FirstOrDefault();
                }
            }
            return translation?.Value;
        }
    }
    public class AppLocalizableStringValue
    {
        public string Value { get; set; }
        public string Locale { get; set; }
    }
}

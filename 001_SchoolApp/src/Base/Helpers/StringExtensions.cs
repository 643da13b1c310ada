namespace SchoolApp.Base.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// Upper-cases the first letter in the current culture, e.g. a day or month name
        /// "понеділок" gives "Понеділок"; the rest is kept as it is. Null or empty text is
        /// returned as it is.
        /// </summary>
        public static string Capitalize(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return char.ToUpper(value[0]) + value.Substring(1);
        }
    }
}

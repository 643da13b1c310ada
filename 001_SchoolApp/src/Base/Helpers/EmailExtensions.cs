using System.Text.RegularExpressions;

namespace SchoolApp.Base.Helpers
{
    public static class EmailExtensions
    {
        /// <summary>
        /// True for one address of the form name@domain.tld, with no spaces.
        /// </summary>
        public static bool IsValidEmail(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;

            return Regex.IsMatch(value.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}

namespace SchoolApp.Models
{
    public static class CustomDataExtensions
    {
        /// <summary>
        /// Turns "True" and "False" into the localized Yes and No; any other value, including
        /// another case of those words, is shown unchanged.
        /// </summary>
        public static string GetCustomDataValue(this string value)
        {
            if (value == "True")
            {
                return Resx.ResourceStrings.Yes;
            }
            else if (value == "False")
            {
                return Resx.ResourceStrings.No;
            }

            return value;
        }
    }
}

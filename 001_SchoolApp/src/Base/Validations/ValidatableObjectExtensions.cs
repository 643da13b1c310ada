namespace SchoolApp.Base.Validations
{
    public static class ValidatableObjectExtensions
    {
        /// <summary>
        /// Trims the text value in place before validation; a null value stays null.
        /// </summary>
        public static void Trim(this ValidatableObject<string> validatableObject)
        {
            validatableObject.Value = validatableObject.Value?.Trim();
        }
    }
}

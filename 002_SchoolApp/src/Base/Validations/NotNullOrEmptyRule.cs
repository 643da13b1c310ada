/*
 * Validation rule that fails for null and for any value that is not a string with non-whitespace
 * text, so a non-string T such as an int always fails.
 */
namespace SchoolApp.Base.Validations
{
    public class NotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null)
                return false;

            return !string.IsNullOrWhiteSpace(value as string);
        }
    }
}

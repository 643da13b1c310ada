/*
 * Validation rule that passes only for a non-null value whose ToString text passes the
 * IsValidEmail check.
 */
using SchoolApp.Base.Helpers;


namespace SchoolApp.Base.Validations
{
    public class EmailRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null)
                return false;

            return value.ToString().IsValidEmail();
        }
    }
}

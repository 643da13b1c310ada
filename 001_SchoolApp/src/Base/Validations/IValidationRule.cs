/*
 * One rule: Check tests a value, with ValidationMessage as its message text.
 */
namespace SchoolApp.Base.Validations
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }
        bool Check(T value);
    }
}

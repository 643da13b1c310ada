/*
 * Holds an IsValid flag beside a Validate call that returns a bool.
 */
namespace SchoolApp.Base.Validations
{
    public interface IValidity
    {
        bool IsValid { get; set; }

        bool Validate();
    }
}

/*
 * Outcome of BaseEntityModel.Validate: false comes with a Message, while true leaves Message null.
 */
namespace SchoolApp.Base.ViewModels
{
    public class ValidationResult
    {
        public bool Result { get; set; }
        public string Message { get; set; }
    }
}

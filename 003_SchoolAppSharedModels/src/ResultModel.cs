/*
 * A success flag plus error message text.
 */
namespace SchoolApp.Shared.Models
{
    public class ResultModel
    {
        public bool Successful { get; set; }
        public string ErrorMessage { get; set; }
    }
}

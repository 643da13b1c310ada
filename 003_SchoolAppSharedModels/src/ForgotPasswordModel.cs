/*
 * Request and result shapes for a password reset: an email with a school ID goes in, and a single
 * success flag comes out.
 */
namespace SchoolApp.Shared.Models
{
    public class ForgotPasswordRequestModel
    {
        public string Email { get; set; }
        public int SchoolID { get; set; }
    }
    public class ForgotPasswordResultModel
    {
        public bool Result { get; set; }
    }
}

/*
 * Wraps a single token string as its only property.
 */
namespace SchoolApp.Shared.Models
{
    public class AuthTokenModel
    {
        public string Token { get; set; }
    }
}

/*
 * One recipient: a string ID, a full name and a recipient type.
 */
namespace SchoolApp.Shared.Models
{
    public class RecipientModel
    {
        public string ID { get; set; }
        public string FullName { get; set; }
        public RecipientType Type { get; set; }
    }
}

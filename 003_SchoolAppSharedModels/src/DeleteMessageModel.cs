/*
 * Names a message to delete by its ID and the ID of the group it came from.
 */
namespace SchoolApp.Shared.Models
{
    public class DeleteMessageModel
    {
        public int MessageID { get; set; }
        public int MessageGroupFromID { get; set; }
    }
}

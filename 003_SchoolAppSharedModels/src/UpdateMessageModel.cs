namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// New text for a message, named by its ID and its sending group ID.
    /// </summary>
    public class UpdateMessageModel
    {
        public int MessageID { get; set; }
        public string Message { get; set; }
        public int MessageGroupFromID { get; set; }
    }
}

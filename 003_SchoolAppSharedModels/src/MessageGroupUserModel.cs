namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// A user's full name, photo URL and optional last message ID.
    /// </summary>
    public class MessageGroupUserModel
    {
        public string FullName { get; set; }
        public string PhotoURL { get; set; }
        public int? LastMessageID { get; set; }
    }
}

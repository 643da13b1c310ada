namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// A text-only send request with from and to group IDs and an optional reply message ID.
    /// </summary>
    public class SendMessageModel
    {
        public string Message { get; set; }
        public int MessageGroupFromID { get; set; }
        public int MessageGroupoToID { get; set; }

        public int? ReplyMessageID { get; set; }
    }
}

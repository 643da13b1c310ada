/*
 * Plain data carriers with no logic for message replies and reactions. A reply can hold a file and
 * its sender. Each reaction lists the users who selected it. A change request names one message
 * and one reaction number, and its result lists reaction numbers, each with an increment flag.
 */
using SchoolApp.Shared.Helpers;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MessageReplyModel
    {
        public int ID { get; set; }
        public string Message { get; set; }
        public FileStorageModel File { get; set; }
        public string UserFrom { get; set; }
    }

    public class MessageReactionModel
    {
        public int ReactionID { get; set; }
        public string ReactionName { get; set; }
        public List<string> SelectedUsers { get; set;}
    }

    public class MessageChangeReactionModel
    {
        public int MessageID { get; set; }
        public int Reaction { get; set; }
    }

    public class MessageChangeReactionResultModel
    {
        public List<MessageChangeReactionItemResultModel> ChangeReactions { get; set; }
    }

    public class MessageChangeReactionItemResultModel
    {
        public int Reaction { get; set; }
        public bool IsIncrement { get; set; }
    }
}

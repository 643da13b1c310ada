/*
 * Class message shapes, built like the chat ones. ClassMessageData lists messages with a
 * RequirePayment flag. ClassMessageViewModel carries text, header, sender and sender photo, a
 * status, separate photo, video and file lists, and reactions. Edit, publish, delete and reaction
 * requests target a message by integer ID, and reaction changes come back as per-reaction
 * increment flags.
 */
using System.Collections.Generic;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Shared.Models
{
    public class ClassMessageData
    {
        public List<ClassMessageViewModel> Messages { get; set; }

        public bool RequirePayment { get; set; }
    }

    public class ClassMessageViewModel
    {
        public int ID { get; set; }

        public string Message { get; set; }

        public string Header { get; set; }

        /// <summary>
        /// Written fully qualified because the file has no using System.
        /// </summary>
        public System.DateTime CreatedDate { get; set; }

        public bool IsEditable { get; set; }

        public bool IsLesson { get; set; }

        public string Sender { get; set; }

        public FileStorageModel SenderPhoto { get; set; }

        public ClassMessageStatus Status { get; set; }

        public List<FileStorageModel> Photos { get; set; }

        public List<FileStorageModel> Videos { get; set; }

        public List<FileStorageModel> Files { get; set; }

        public List<ClassMessageReactionModel> Reactions { get; set; }
    }

    public class ClassMessageReactionModel
    {
        public int ReactionID { get; set; }

        public string ReactionName { get; set; }

        public List<string> SelectedUsers { get; set; }
    }

    /// <summary>
    /// Each content part travels beside its own Is…Changed flag; value and flag are independent
    /// fields, so any mix of changed and unchanged parts can be sent.
    /// </summary>
    public class ClassMessageEditModel
    {
        public int ID { get; set; }

        public int ClassID { get; set; }

        public string Message { get; set; }

        public bool IsMessageChanged { get; set; }

        public List<FileStorageModel> Photos { get; set; }

        public bool IsPhotoChanged { get; set; }

        public List<FileStorageModel> Videos { get; set; }

        public bool IsVideoChanged { get; set; }

        public List<FileStorageModel> Files { get; set; }

        public bool IsFileChanged { get; set; }
    }

    /// <summary>
    /// Publishing is a separate request from editing and carries a SendPush choice.
    /// </summary>
    public class ClassMessagePublishModel
    {
        public int ID { get; set; }

        public bool SendPush { get; set; }
    }

    public class ClassMessageDeleteModel
    {
        public int ID { get; set; }
    }

    public class ClassMessageChangeReactionModel
    {
        public int MessageID { get; set; }

        public int Reaction { get; set; }
    }

    public class ClassMessageChangeReactionResultModel
    {
        public List<ClassMessageChangeReactionItemResultModel> ChangeReactions { get; set; }
    }

    public class ClassMessageChangeReactionItemResultModel
    {
        public int Reaction { get; set; }

        public bool IsIncrement { get; set; }
    }
}

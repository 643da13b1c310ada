/*
 * Chat data shapes. ChatListModel wraps chat summaries with a RequirePayment flag.
 * ChatMessageModel is one message with files, reactions, a removed flag and an optional reply
 * preview. Send, edit, delete and reaction requests name chats and messages by integer ID, while
 * UserID is a string in every model here. A reaction change comes back as a list of per-reaction
 * increment flags.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Shared.Models
{
    public class ChatListModel
    {
        public List<ChatModel> ChatModels { get; set; }

        public bool RequirePayment { get; set; }
    }

    /// <summary>
    /// A chat summary that mixes chat fields (ID, name, ownership, members) with the fields of a
    /// single message (sender, text, date, status and type) rather than holding a message list.
    /// </summary>
    public class ChatModel
    {
        public int ChatID { get; set; }

        public string ChatName { get; set; }

        public bool IsChatOwner { get; set; }

        public string UserID { get; set; }

        public string UserFullName { get; set; }

        public string Message { get; set; }

        public DateTime CreatedDate { get; set; }

        public MessageStatus MessageStatus { get; set; }

        public bool IsReceived { get; set; }

        public MessageType MessageType { get; set; }

        public List<MessageGroupUserModel> Users { get; set; }
    }

    public class ChatMessageModel
    {
        public int ID { get; set; }

        public string UserID { get; set; }

        public string UserFullName { get; set; }

        public string Message { get; set; }

        public DateTime CreatedDate { get; set; }

        public MessageStatus MessageStatus { get; set; }

        public bool IsReceived { get; set; }

        public MessageType MessageType { get; set; }

        public List<FileStorageModel> Files { get; set; }

        public bool IsRemoved { get; set; }

        public List<ChatMessageReactionModel> Reactions { get; set; }

        /// <summary>
        /// A reduced copy of the replied-to message: ID, text, one file and a sender string.
        /// </summary>
        public ChatMessageReplyModel ReplyMessage { get; set; }
    }

    public class SendChatMessageModel
    {
        public string Message { get; set; }

        public int ChatID { get; set; }

        /// <summary>
        /// Nullable, so a message can be sent with no reply target.
        /// </summary>
        public int? ReplyMessageID { get; set; }
    }

    public class UpdateChatMessageModel
    {
        public int MessageID { get; set; }

        public string Message { get; set; }

        public int ChatID { get; set; }
    }

    public class DeleteChatMessageModel
    {
        public int MessageID { get; set; }

        public int ChatID { get; set; }
    }

    /// <summary>
    /// Like SendChatMessageModel but adds a MessageType and a file list.
    /// </summary>
    public class SendChatMessageFilesModel
    {
        public string Message { get; set; }

        public MessageType MessageType { get; set; }

        public List<FileStorageModel> Files { get; set; }

        public int ChatID { get; set; }

        public int? ReplyMessageID { get; set; }
    }

    public class ChatMessageReplyModel
    {
        public int ID { get; set; }

        public string Message { get; set; }

        public FileStorageModel File { get; set; }

        public string UserFrom { get; set; }
    }

    public class ChatMessageReactionModel
    {
        public int ReactionID { get; set; }

        public string ReactionName { get; set; }

        public List<string> SelectedUsers { get; set; }
    }

    public class ChatMessageChangeReactionModel
    {
        public int MessageID { get; set; }

        public int Reaction { get; set; } 
    }

    public class ChatMessageChangeReactionResultModel
    {
        public List<ChatMessageChangeReactionItemResultModel> ChangeReactions { get; set; }
    }

    /// <summary>
    /// Each item pairs a reaction number with IsIncrement; because the result is a list, one change
    /// can touch more than one reaction.
    /// </summary>
    public class ChatMessageChangeReactionItemResultModel
    {
        public int Reaction { get; set; }

        public bool IsIncrement { get; set; }
    }
}

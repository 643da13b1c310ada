/*
 * One message as a user sees it: text, time, status, sender, type, files, a removal flag,
 * reactions and the message it replies to.
 */
using SchoolApp.Shared.Helpers;
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class UserMessageViewModel
    {
        public int ID { get; set; }
        public string Message { get; set; }

        public DateTime CreatedDate { get; set; }

        public MessageStatus MessageStatus { get; set; }
        public bool IsReceived { get; set; }
        public string Sender { get; set; }

        public MessageType MessageType { get; set; }
        public List<FileStorageModel> Files { get; set; }

        public bool IsRemoved { get; set; }

        public List<MessageReactionModel> Reactions { get; set; }

        /// <summary>
        /// A reference property, so it is null unless set.
        /// </summary>
        public MessageReplyModel ReplyMessage { get; set; }
    }
}

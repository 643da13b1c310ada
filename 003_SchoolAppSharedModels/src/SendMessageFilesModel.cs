/*
 * A message to send, with its type, attached files, sending and receiving group IDs and an
 * optional reply target.
 */
using SchoolApp.Shared.Helpers;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class SendMessageFilesModel
    {
        public string Message { get; set; }
        public MessageType MessageType { get; set; }
        public List<FileStorageModel> Files { get; set; }

        public int MessageGroupFromID { get; set; }
        public int MessageGroupoToID { get; set; }

        /// <summary>
        /// Nullable, so a message can be sent with no reply ID.
        /// </summary>
        public int? ReplyMessageID { get; set; }
    }
}

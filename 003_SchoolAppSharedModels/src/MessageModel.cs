/*
 * A message with its ID, sending and receiving group IDs, group name, text, creation time, status,
 * received flag and message type.
 */
using System;

namespace SchoolApp.Shared.Models
{
    public class MessageModel
    {
        public int ID { get; set; }
        public int MessageGroupFromID { get; set; }
        public int MessageGroupToID { get; set; }

        public string MessageGroupName { get; set; }

        public string Message { get; set; }

        public DateTime CreatedDate { get; set; }

        public MessageStatus MessageStatus { get; set; }
        public bool IsReceived { get; set; }
        public MessageType MessageType { get; set; }
    }
}

/*
 * A message for display: title, text, creation time, sender and recipient names and IDs, recipient
 * type, status and received flag.
 */
using SchoolApp.Shared.Helpers;
using System;

namespace SchoolApp.Shared.Models
{
    public class MessageViewModel
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }

        public DateTime CreatedDate { get; set; }

        public string UserFrom { get; set; }
        public string UserTo { get; set; }
        public RecipientType RecipientType { get; set; }
        public MessageStatus MessageStatus { get; set; }
        public bool IsReceived { get; set; }

        /// <summary>
        /// These user IDs are strings, unlike the int ID of the message itself.
        /// </summary>
        public string UserFromID { get; set; }
        public string UserToID { get; set; }
    }
}

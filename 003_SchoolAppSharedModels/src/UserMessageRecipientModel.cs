using System;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// A recipient with a temporary int ID, a string ID, a full name and a type.
    /// </summary>
    public class UserMessageRecipientModel
    {
        public int TempID { get; set; }
        public string ID { get; set; }
        public string FullName { get; set; }
        public RecipientType Type { get; set; }
    }
}

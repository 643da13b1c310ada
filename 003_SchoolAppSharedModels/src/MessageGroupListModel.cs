using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// Message groups with their messages, plus a RequirePayment flag.
    /// </summary>
    public class MessageGroupListModel
    {
        public List<MessageGroupModel> MessageGroupModels { get; set; }
        public bool RequirePayment { get; set; }
    }
}

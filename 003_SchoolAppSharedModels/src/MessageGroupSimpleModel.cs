using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// A message group's ID, name and users; the base of MessageGroupModel.
    /// </summary>
    public class MessageGroupSimpleModel
    {
        public int MessageGroupID { get; set; }
        public string MessageGroupName { get; set; }
        public List<MessageGroupUserModel> Users { get; set; }
    }
}

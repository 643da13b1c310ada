using System.Collections.Generic;

namespace SchoolApp.Models
{
    /// <summary>
    /// One member of a chat as the members popup lists it: name and avatar.
    /// </summary>
    public class ChatMember : Base.ViewModels.BaseEntityModel
    {
        public string FullName { get; set; }

        public List<Avatar> Avatar { get; set; }
    }
}

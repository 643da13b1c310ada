using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// A filter's ID and name, together with the message groups it lists.
    /// </summary>
    public class MessageGroupFilterModel
    {
        public int FilterID { get; set; }
        public string FilterName { get; set; }

        public List<MessageGroupSimpleModel> MessageGroups { get; set; }
    }
}

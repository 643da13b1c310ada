using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// Extends a simple message group with its messages and a list of filters, each holding further
    /// groups.
    /// </summary>
    public class MessageGroupModel : MessageGroupSimpleModel
    {
        public List<MessageModel> MessageModels { get; set; }
        public List<MessageGroupFilterModel> MessageGroupFilter { get; set; }
    }
}

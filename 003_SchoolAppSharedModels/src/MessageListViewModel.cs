using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// Splits message views into received and sent lists.
    /// </summary>
    public class MessageListViewModel
    {
        public List<MessageViewModel> ReceivedModels { get; set; }
        public List<MessageViewModel> SentModels { get; set; }
    }
}

using SchoolApp.Base.Controls;
using SchoolApp.Models;

namespace SchoolApp.Pages.Messages.ReactionView;

/// <summary>
/// Row of the reactions given to a message.
/// </summary>
public class MessageReactionsView : ReactionsView<MessageReaction>
{
    public MessageReactionsView() : base(x => x.Name, x => x.Count)
    {
    }
}

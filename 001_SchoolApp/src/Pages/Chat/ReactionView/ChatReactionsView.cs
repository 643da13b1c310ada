using SchoolApp.Base.Controls;
using SchoolApp.Models;

namespace SchoolApp.Pages.Chat.ReactionView;

/// <summary>
/// Row of the reactions given to a chat message.
/// </summary>
public class ChatReactionsView : ReactionsView<ChatReaction>
{
    public ChatReactionsView() : base(x => x.Name, x => x.Count)
    {
    }
}

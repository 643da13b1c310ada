using Microsoft.Maui.Controls;

namespace SchoolApp.Pages.Chat.Templates;

/// <summary>
/// The chat's received row: the message groups' one with the chat's reply and reactions views, which
/// take a chat item's ChatReply and ChatReactions.
/// </summary>
public partial class IncomingMessageTemplate : ViewCell
{
    public IncomingMessageTemplate()
    {
        InitializeComponent();
    }
}

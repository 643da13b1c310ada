/*
 * Popup page whose XAML bindings resolve against the model passed to its constructor.
 */
using SchoolApp.Base.Popups;

namespace SchoolApp.Pages.Chat;

public partial class ChatMembersPopupPage : BasePopupPage
{
    public ChatMembersPopupPage(ChatMembersPopupModel model)
    {
		InitializeComponent();
        BindingContext = model;
    }
}

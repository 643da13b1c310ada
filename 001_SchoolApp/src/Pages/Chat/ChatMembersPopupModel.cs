/*
 * Holds a popup's chat member list, stored in a field the constructor fills through the Items
 * setter.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;

namespace SchoolApp.Pages.Chat;

public class ChatMembersPopupModel : PropertyChangedBase
{
    public ChatMembersPopupModel(List<ChatMember> members)
    {
        Items = members;
    }

    private List<ChatMember> _Items;

    public List<ChatMember> Items
    {
        get => _Items;
        // Only replacing the whole list reaches SetField; adding or removing items in place
        // bypasses this setter.
        set => SetField(ref _Items, value);
    }
}

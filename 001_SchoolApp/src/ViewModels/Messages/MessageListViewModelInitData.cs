/*
 * Carries the message, its message group and the sender group ID into the message list page.
 */
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.Messages;

public class MessageListViewModelInitData
{
    public MessageGroupModel MessageGroupModel { get; set; }
    public MessageModel      MessageModel      { get; set; }
    public int SelectedSenderMessageGroupID { get; set; }
}

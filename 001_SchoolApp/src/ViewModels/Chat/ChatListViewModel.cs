/*
 * Shows the user's chat list and opens a chat page from it. Each time the view appears, the list
 * is fetched from the chat service under a busy indicator, each chat is mapped to a list row, and
 * the rows are published through Items. Selecting a row pushes the chat page and clears the
 * selection. OpenChat(int) stores a pending chat ID and refreshes, and that chat opens once the
 * refreshed list contains it. When the service reports that payment is required, the list is left
 * as it was and a subscription flag is set by user type.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.Chat;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Chat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SchoolApp.ViewModels.Chat;

public class ChatListViewModel : BasePageModel
{
    List<ChatListItem> _Items;
    ChatListItem _SelectedItem;
    bool _RequirePayment;
    /// <summary>
    /// Chat ID waiting to be opened after a refresh; if the refreshed list lacks it, it stays set
    /// and a later refresh can still open it.
    /// </summary>
    int? selectChatID;

    public List<ChatListItem> Items
    {
        get { return _Items; }
        set
        {
            _Items = value;
            RaisePropertyChanged("Items");
        }
    }
    public ChatListItem SelectedItem
    {
        get { return _SelectedItem; }
        set
        {
            _SelectedItem = value;

            RaisePropertyChanged("SelectedItem");
            if (SelectedItem != null)
            {
                OpenChat(_SelectedItem.MessageModel);
                // Setting null re-enters this setter, which raises the change but skips this
                // branch, so the same row can be tapped again.
                SelectedItem = null;
            }
        }
    }

    public bool RequirePayment
    {
        get { return _RequirePayment; }
        set
        {
            _RequirePayment = value;

            RaisePropertyChanged("RequirePayment");
        }
    }
    public override void Init(object initData = null)
    {
        base.Init(initData);
        FilterModel = new ItemFilterPickerModel();
    }
    public async override void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);
        // Disposing the helper after the refresh ends the busy state.
        using (var helper = new BusyHelper(this, ResourceStrings.Downloading))
            await refreshItems();
    }
    public async Task OpenChat(int chatID)
    {

        selectChatID = chatID;
        await refreshItems();
    }

    private async Task refreshItems()
    {
        await ServiceHelper.GetService<IChatService>().GetChatList(data =>
        {
            // A null result leaves every property unchanged.
            if (data != null)
            {
                if (data.RequirePayment)
                {
                    RequirePayment = true;
                    IsEmpty = false;
                    if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Pupil)
                    {
                        NoPupilSubscription = true;
                    }
                    else
                    {
                        NoParentSubscription = true;
                    }
                    // Returning here keeps the previous Items.
                    return;
                }

                NoPupilSubscription = false;
                NoParentSubscription = false;
                RequirePayment = false;
                IsEmpty = false;
                IsEmptyText = ResourceStrings.NoDataAvailable;
                var items = new List<ChatListItem>();
                // A null chat list yields an empty Items rather than a null one.
                foreach (var item in data?.ChatModels ?? new List<ChatModel>())
                {
                    var chat = new ChatListItem
                    {
                        Message = item.Message,
                        FullName = item.UserFullName,
                        Name = item.ChatName,
                        Date = item.CreatedDate.ToString("MMM dd | HH:mm"),
                        IsReceived = item.IsReceived,
                        IsNew = item.MessageStatus != MessageStatus.Read,
                        MessageModel = item,
                        Avatar = Avatar.GetAvatar(item.Users ?? new List<MessageGroupUserModel>())
                    };

                    // Other message types set no media flag.
                    switch (item.MessageType)
                    {
                        case MessageType.Photo:
                            chat.IsPhotoMessage = true;
                            break;
                        case MessageType.Video:
                            chat.IsVideoMessage = true;
                            break;
                        case MessageType.Document:
                            chat.IsFileMessage = true;
                            break;
                    }

                    items.Add(chat);
                }
                Items = items;
                if (selectChatID != null)
                {

                    // The first matching chat in list order is the one opened.
                    var message = Items.Select(x => x.MessageModel)
                        .Where(x => x.ChatID == selectChatID.Value)
                        .FirstOrDefault();

                    if (message != null)
                    {
                        // Cleared before opening so later refreshes don't push the same chat
                        // again.
                        selectChatID = null;
                        OpenChat(message);
                    }
                }
            }

        });
    }

    void OpenChat(ChatModel message)
    {
        if (message != null)
        {
            ChatViewModelInitData data = new ChatViewModelInitData
            {
                ChatModel = message,
            };
            this.PushPageModel<ChatViewModel, ChatPage>(data);
        }

    }
}

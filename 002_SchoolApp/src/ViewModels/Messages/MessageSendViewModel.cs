/*
 * Composes a message to one recipient group. Init receives the available recipients grouped by
 * filter, an optional preselected recipient and the sender group ID. The select command opens a
 * grouped selection popup built from those filters, and its callback sets the recipient. Sending
 * validates the recipient and text, posts the message through the message service, then navigates
 * back.
 */
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Mopups.Services;
using Acr.UserDialogs;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;

namespace SchoolApp.ViewModels.Messages
{
    public class MessageSendViewModel : BasePageModel
    {
        private MessageItem _MessageItem;
        public MessageItem MessageItem
        {
            get => _MessageItem;
            set
            {
                _MessageItem = value;
                RaisePropertyChanged(nameof(MessageItem));
            }
        }
        private string _SelectedMessageGroupName;
        public string SelectedMessageGroupName
        {
            get => _SelectedMessageGroupName;
            set
            {
                _SelectedMessageGroupName = value;
                RaisePropertyChanged(nameof(SelectedMessageGroupName));
            }
        }
        public ICommand SendCommand => new Command(OnSend);
        public ICommand SelectUserCommand => new Command(OnSelectUser);
        /// <summary>
        /// Recipient filters from init data; both the popup lists and the lookup after a selection
        /// are built from them.
        /// </summary>
        private List<MessageGroupFilterModel> _MessageGroupFilter;
        private MessageGroupSimpleModel _SelectedMessageGroup;
        /// <summary>
        /// Group the message is sent from, fixed at Init and never changed here.
        /// </summary>
        private int _SelectedSenderMessageGroupID;
        public override void Init(object initData)
        {
            base.Init(initData);
            var modelData = initData as MessageSendViewModelInitData;
            // Init expects a MessageSendViewModelInitData; the as cast yields null for any other
            // type.
            _MessageGroupFilter = modelData.Recipients;
            _SelectedMessageGroup = modelData.SelectedRecipient;
            SelectedMessageGroupName = _SelectedMessageGroup?.MessageGroupName;
            _SelectedSenderMessageGroupID = modelData.SelectedSenderMessageGroupID;
            MessageItem = new MessageItem();
        }

        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }
        private async void OnSend()
        {
            // The recipient check comes first, so an empty message with no recipient only reports
            // the missing recipient.
            if (_SelectedMessageGroup == null)
            {
                await DisplayAlert("Валідація", "Оберіть адресата", "ОК");
                return;
            }
            // Whitespace-only text counts as empty.
            if (!string.IsNullOrWhiteSpace(MessageItem.Message))
            {
                using (UserDialogs.Instance.Loading("Надсилання", null, null, true, MaskType.Black))
                {
                    var sendModel = new SendMessageModel
                    {
                        Message = MessageItem.Message,
                        MessageGroupFromID = _SelectedSenderMessageGroupID,
                        MessageGroupoToID = _SelectedMessageGroup.MessageGroupID
                    };
                    await ServiceHelper.GetService<IMessageService>().SendGroupMessage(sendModel);
                    // Navigation back waits for the send call to finish, and the loading overlay
                    // stays up until then.
                    await PageNavigation.BackAsync();
                }
            }
            else
            {
                await DisplayAlert("Валідація", "Повідомлення не може бути пустим", "ОК");
            }
        }
        private async void OnSelectUser()
        {
            // One popup category per filter, keyed by FilterID.
            var groups = _MessageGroupFilter.Select(x => new SelectionGroupModel
            {
                GroupId = x.FilterID,
                GroupName = x.FilterName
            }).ToList();
            // Each filter's groups are flattened into items tagged with that filter's ID. A group
            // listed under several filters appears once per filter. IsSelected marks the current
            // recipient wherever it appears.
            var items = _MessageGroupFilter.SelectMany(x => x.MessageGroups.Select(m => new SelectionGroupedIntItemModel
            {
                GroupId = x.FilterID,
                Id = m.MessageGroupID,
                Name = m.MessageGroupName,
                IsSelected = _SelectedMessageGroup != null && m.MessageGroupID == _SelectedMessageGroup.MessageGroupID
            }).ToList()).ToList();

            // applySelectedResult is passed as the callback that receives the chosen item.
            var popup = new SelectionGroupedPopupPage(
                new SelectionGroupedViewModel(
                    groups, // category group
                    items, //user ITEM
                    applySelectedResult,
                    "Адресат"
                    ));
            await MopupService.Instance.PushAsync(popup);
        }
        private void applySelectedResult(SelectionGroupedIntItemModel selectedItem)
        {
            // The recipient is looked up by Id across all filters, taking the first match. If no
            // group matches, both the recipient and its displayed name become null.
            _SelectedMessageGroup = _MessageGroupFilter.SelectMany(x => x.MessageGroups).FirstOrDefault(x => x.MessageGroupID == selectedItem.Id);
            SelectedMessageGroupName = _SelectedMessageGroup?.MessageGroupName;
        }
    }

    /// <summary>
    /// Carries the data that MessageSendViewModel.Init reads.
    /// </summary>
    public class MessageSendViewModelInitData
    {
        public List<MessageGroupFilterModel> Recipients { get; set; }
        public MessageGroupSimpleModel SelectedRecipient { get; set; }
        public int SelectedSenderMessageGroupID { get; set; }
    }
}

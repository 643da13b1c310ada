/*
 * Shows a single message. Init copies the passed model into a MessageItem and notes whether the
 * current user received it. When the page appears, an unread received message is marked read
 * through the message service, under a loading overlay.
 */
using Acr.UserDialogs;
using FreshMvvm;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;

namespace SchoolApp.ViewModels.Messages
{
    public class MessageViewViewModel : BasePageModel
    {
        private bool IsReceived = false;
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
        public override void Init(object initData)
        {
            base.Init(initData);
            var modelData = initData as MessageViewViewModelInitData;
            MessageItem = new MessageItem
            {
                Id = modelData.Model.ID,
                Message = modelData.Model.Message,
                Title = modelData.User,
                CreatedDate = modelData.Model.CreatedDate.ToShortDateString(),
                MessageStatus = modelData.Model.MessageStatus
            };
            // Kept separately because MessageItem has no field for it, and only received messages
            // get marked read.
            IsReceived = modelData.Model.IsReceived;
        }
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            using (UserDialogs.Instance.Loading("Завантаження", null, null, true, MaskType.Black))
            {
                // Messages the user sent, and those already read, trigger no status call.
                if (MessageItem.MessageStatus != MessageStatus.Read && IsReceived)
                {
                    await FreshIOC.Container.Resolve<IMessageService>().ChangeStatus(MessageItem.Id, MessageStatus.Read);
                }
            }
        }
    }

    public class MessageViewViewModelInitData
    {
        public string User { get; set; }
        public UserMessageViewModel Model { get; set; }
    }
}

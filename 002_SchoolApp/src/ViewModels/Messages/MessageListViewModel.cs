/*
 * Shows the message thread between a sender group and one chosen counterpart group, one card per
 * message. Init reads a MessageListViewModelInitData. It builds the header filter list from every
 * group nested in the passed group model's filters and preselects the counterpart of the given
 * message. Each time the view appears, refreshItems fetches the messages for the sender ID and the
 * selected filter ID, then replaces Cards and Header. Picking another counterpart in the popup
 * opened by SelectMessageGroup runs the same refresh. Tapping a card opens that message, and the
 * header command opens the send page with the current counterpart preselected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using SchoolApp.Base.Controls.CardView;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using Xamarin.Forms;
using Acr.UserDialogs;


namespace SchoolApp.ViewModels.Messages
{
    public class MessageListViewModel : SchoolApp.Base.ViewModels.BasePageModel
    {

        /// <summary>
        /// Replaced as a whole list by refreshItems, so the setter's notification makes bindings
        /// re-read every card.
        /// </summary>
        private List<MessageCard> _Cards;
        private string _Header;
        /// <summary>
        /// Its MessageGroupFilter tree feeds the header filter list, the popup's groups and items,
        /// and the send page's recipient choices.
        /// </summary>
        private MessageGroupModel _MessageGroupModel;
        private MessageModel _MessageModel;
        /// <summary>
        /// Group on whose behalf messages are listed and sent; set once in Init and passed to the
        /// service and the send page.
        /// </summary>
        private int _SelectedSenderMessageGroupID;

        public List<MessageCard> Cards
        {
            get { return _Cards; }
            set
            {
                _Cards = value;
                RaisePropertyChanged("Cards");
            }
        }

        public string Header
        {
            get { return _Header; }
            set
            {
                _Header = value;
                RaisePropertyChanged("Header");
            }
        }

        /// <summary>
        /// Expects initData to be a MessageListViewModelInitData with a group model and a message.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            var _initData = initData as MessageListViewModelInitData;
            _MessageGroupModel = _initData.MessageGroupModel;
            _MessageModel = _initData.MessageModel;
            _SelectedSenderMessageGroupID = _initData.SelectedSenderMessageGroupID;

            // Flattens all filters into one list of groups, so a group listed under two filters
            // appears twice and the lookup below takes the first match.
            PageHeaderFilterList = _MessageGroupModel.MessageGroupFilter
                                        .SelectMany(x => x.MessageGroups)
                                        .Select(x => new PageHeaderFilter
                                        {
                                            Id = x.MessageGroupID,
                                            Name = x.MessageGroupName
                                        })
                                        .Cast<IPageHeaderFilter>()
                                        .ToList();

            // Selects the other side of the message: a received message with MessageGroupFromID 7
            // selects filter 7, and a sent one with MessageGroupToID 9 selects filter 9.
            var filterSelected = PageHeaderFilterList
                                        .FirstOrDefault(x => x.Id == (_MessageModel.IsReceived ? _MessageModel.MessageGroupFromID : _MessageModel.MessageGroupToID));

            // The selection is a new PageHeaderFilter holding the found item's Id and Name, not
            // the list item itself.
            PageHeaderFilterSelected = new PageHeaderFilter
            {
                Name = filterSelected.Name,
                Id = filterSelected.Id
            };

            // The only header command; tapping it runs OnMessageSend.
            PageHeaderCommandList = new List<PageHeaderCommand>
            {
                new PageHeaderCommand
                ("Plus_Math.png", "Надіслати повідомлення", OnMessageSend)
            };

        }

        /// <summary>
        /// Declared async void to match the overridden hook while still awaiting the refresh.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The black-masked loading overlay stays up until the using block disposes it, after
            // refreshItems has finished.
            using (var _userDialogs = UserDialogs.Instance.Loading("Завантаження", null, null, true, MaskType.Black))
            {
                await refreshItems();
            }
        }

        private async Task refreshItems()
        {
            // With no counterpart selected nothing is fetched, and the previous Cards and Header
            // stay.
            if (PageHeaderFilterSelected != null)
            {

                var _exchange = await FreshMvvm.FreshIOC.Container
                                        .Resolve<IMessageService>()
                                        .GetMessageGroupMessages(_SelectedSenderMessageGroupID, PageHeaderFilterSelected.Id);

                // A null Content gives an empty list, so Header then reads 0 and 0. Received cards
                // are green and sent ones orange. Each card's Action captures its own message.
                Cards = _exchange.Content?
                            .Select(x => new MessageCard
                            {
                                Id = x.ID,
                                CardColor = x.IsReceived
                                            ? (Color)Application.Current.Resources["GreenColor"]
                                            : (Color)Application.Current.Resources["OrangeColor"],
                                StatusIconsColor = (Color)Application.Current.Resources["OrangeColor"],

                                Description = x.Message,
                                StatusMessage = x.CreatedDate.ToString("MMM dd | HH:mm"),
                                StatusMessageFileSource = new FileImageSource
                                {
                                    File = "Calendar"
                                },
                                ActionMessage = "Відкрити",
                                ActionMessageFileSource = new FileImageSource
                                {
                                    File = "Right_Arrow"
                                },
                                Action = () => OpenMessage(x),
                                IsReceived = x.IsReceived,
                                AdditionalStatusMessage = x.MessageStatus == MessageStatus.Received ? "Отримано" : "Надіслано"
                            })
                            .ToList() ?? new List<MessageCard>();

                // Counts split on IsReceived, e.g. 3 received and 2 sent cards give "Повідомлень
                // отримано: 3, надіслано: 2".
                Header = string.Format("Повідомлень отримано: {0}, надіслано: {1}", Cards.Where(x => x.IsReceived).Count(), Cards.Where(x => !x.IsReceived).Count());
            }
        }

        /// <summary>
        /// Ignores null; otherwise pushes the message view page with the message and the current
        /// counterpart's name as User.
        /// </summary>
        private void OpenMessage(UserMessageViewModel message)
        {
            if (message != null)
            {

                var initData = new MessageViewViewModelInitData
                {
                    Model = message,
                    User = PageHeaderFilterSelected.Name
                };

                CoreMethods.PushPageModel<MessageViewViewModel>(initData);
            }
        }

        /// <summary>
        /// Pushes the send page only when the selected counterpart is found among the filter tree's
        /// groups; otherwise nothing happens. The whole tree is offered as recipients.
        /// </summary>
        public void OnMessageSend()
        {
            if (_MessageGroupModel?.MessageGroupFilter != null)
            {

                var recipient = _MessageGroupModel.MessageGroupFilter
                                                        .SelectMany(x => x.MessageGroups)
                                                        .FirstOrDefault(x => x.MessageGroupID == PageHeaderFilterSelected.Id);

                if (recipient != null)
                {

                    MessageSendViewModelInitData initData = new MessageSendViewModelInitData
                    {
                        Recipients = _MessageGroupModel.MessageGroupFilter,
                        SelectedRecipient = recipient,
                        SelectedSenderMessageGroupID = _SelectedSenderMessageGroupID
                    };

                    CoreMethods.PushPageModel<MessageSendViewModel>(initData);
                }
            }
        }

        /// <summary>
        /// Builds one popup group per filter and one item per message group tagged with its
        /// filter's ID, marking the item equal to the current selection. IsBusy clears once the
        /// popup is pushed, not when the user chooses.
        /// </summary>
        public async Task SelectMessageGroup()
        {
            IsBusy = true;

            List<Base.Popups.SelectionGroupModel> groups = _MessageGroupModel.MessageGroupFilter
                .Select(x => new Base.Popups.SelectionGroupModel
                {
                    GroupId = x.FilterID,
                    GroupName = x.FilterName
                }).ToList();

            List<Base.Popups.SelectionGroupedIntItemModel> items = _MessageGroupModel.MessageGroupFilter
                .SelectMany(x => x.MessageGroups
                    .Select(m => new Base.Popups.SelectionGroupedIntItemModel
                    {
                        GroupId = x.FilterID,
                        Id = m.MessageGroupID,
                        Name = m.MessageGroupName,
                        IsSelected = m.MessageGroupID == PageHeaderFilterSelected.Id
                    }).ToList()).ToList();

            var popup = new Base.Popups.SelectionGroupedPopupPage(
                new Base.Popups.SelectionGroupedViewModel(
                    groups,
                    items,
                    applySelectedResult,
                    "Адресат"));

            // The popup returns here at once; the choice arrives later through
            // applySelectedResult.
            await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Application.Current.MainPage.Navigation, popup);

            IsBusy = false;
        }

        /// <summary>
        /// Popup callback: replaces the selection with a filter made from the chosen item's Id and
        /// Name, then reloads the thread.
        /// </summary>
        private async void applySelectedResult(Base.Popups.SelectionGroupedIntItemModel selectedItem)
        {
            IsBusy = true;

            PageHeaderFilterSelected = new PageHeaderFilter
            {
                Id = selectedItem.Id,
                Name = selectedItem.Name
            };

            // The refresh is awaited on the calling thread, so IsBusy is cleared only after
            // Cards and Header are replaced.
            await refreshItems();

            IsBusy = false;
        }

    }


    /// <summary>
    /// Carries the selected group's model, the message used to preselect the counterpart, and the
    /// sender group ID.
    /// </summary>
    public class MessageListViewModelInitData
    {
        public MessageGroupModel MessageGroupModel { get; set; }
        public MessageModel MessageModel { get; set; }
        public int SelectedSenderMessageGroupID { get; set; }

    }
}

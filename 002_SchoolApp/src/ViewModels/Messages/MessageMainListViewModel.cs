/*
 * Main messages screen: one header filter per message group, and cards for the messages of the
 * selected group. Each appearance calls refreshItems(true), which fetches group data with
 * recipient filters and merges it into MessageGroupModels. Matching groups are updated in place,
 * new ones are added and absent ones are removed. Selection then goes to a pending target, else
 * the first group. If OpenMessage also recorded a sender, that sender's thread opens straight
 * away. A header filter change refilters cached cards without fetching; a card tap or the plus
 * command pushes the thread or send page for the selected group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SchoolApp.Base.Controls.CardView;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Base.Popups;
using Xamarin.Forms;
using Acr.UserDialogs;


namespace SchoolApp.ViewModels.Messages

{
    public class MessageMainListViewModel : SchoolApp.Base.ViewModels.BasePageModel
    {

        private List<MessageCard> _Cards;
        private string _Header;
        /// <summary>
        /// Group whose cards are shown and used as the sender ID for the thread and send pages; 0
        /// until a refresh finds groups.
        /// </summary>
        private int _SelectedMessageGroupID;
        /// <summary>
        /// Pending sender group whose thread opens after the next refresh; cleared once used.
        /// </summary>
        private int? selectMessageGroupFromID;
        /// <summary>
        /// Pending group to select on the next refresh; cleared by every refresh that finds groups.
        /// </summary>
        private int? selectMessageGroupToID;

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
        /// Kept across refreshes so that groups already present are updated rather than replaced.
        /// </summary>
        private List<MessageGroupModel> MessageGroupModels { get; set; }

        public override void Init(object initData)
        {
            base.Init(initData);

            PageHeaderCommandList = new List<PageHeaderCommand>
            {
                new PageHeaderCommand
                ("Plus_Math.png", "Надіслати повідомлення", OnMessageSend)
            };
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            using (var _userDialogs = UserDialogs.Instance.Loading("Завантаження", null, null, true, MaskType.Black))
            {
                // Re-targets the current group so that a refresh on returning keeps the user's
                // choice instead of falling back to the first group. It is skipped when
                // OpenMessage already set a target or no group has been selected yet (ID 0).
                if (!selectMessageGroupToID.HasValue && _SelectedMessageGroupID > 0)
                {
                    selectMessageGroupToID = _SelectedMessageGroupID;
                }
                
                await refreshItems(true);

            }
        }

        /// <summary>
        /// Only records targets, which take effect on the next appearance. For example,
        /// OpenMessage(4, 9) selects group 9 and opens its first message whose MessageGroupFromID
        /// is 4.
        /// </summary>
        public async Task OpenMessage(int messageGroupFromID, int messageGroupToID)
        {
            selectMessageGroupFromID = messageGroupFromID;
            selectMessageGroupToID = messageGroupToID;
        }

        /// <summary>
        /// When true, recipient filters are fetched and copied too; ViewIsAppearing always passes
        /// true.
        /// </summary>
        private async Task refreshItems(bool includeMessageGroupFilter = false)
        {
            var _exchange = await FreshMvvm.FreshIOC.Container
                                .Resolve<IMessageService>()
                                .GetMessageGroupData(includeMessageGroupFilter);

            var data = _exchange;
            // A missing response or content leaves all cached state and the selection untouched.
            if (data?.Content != null)
            {
                if (MessageGroupModels == null)
                {
                    MessageGroupModels = new List<MessageGroupModel>();
                }

                foreach (MessageGroupModel group in data.Content.MessageGroupModels)
                {
                    // Groups match by MessageGroupID; a match gets the new messages, and its
                    // filters change only when they were requested.
                    var messageGroup = MessageGroupModels.FirstOrDefault(x => x.MessageGroupID == group.MessageGroupID);
                    if (messageGroup != null)
                    {
                        messageGroup.MessageModels = group.MessageModels;
                        if (includeMessageGroupFilter)
                        {
                            messageGroup.MessageGroupFilter = group.MessageGroupFilter;
                        }
                    }
                    else
                    {
                        MessageGroupModels.Add(group);
                    }
                }

                // Drops cached groups that are absent from this response.
                MessageGroupModels.RemoveAll(x => !data.Content.MessageGroupModels.Any(m => m.MessageGroupID == x.MessageGroupID));

                PageHeaderFilterList = MessageGroupModels
                                            .Select(x => new PageHeaderFilter
                                            {
                                                Id = x.MessageGroupID,
                                                Name = x.MessageGroupName
                                            })
                                            .Cast<IPageHeaderFilter>()
                                            .ToList();

                // Returns before selection, so pending targets stay set for a later refresh.
                if (!PageHeaderFilterList.Any())
                {
                    Cards = new List<MessageCard>();
                    Header = string.Format("Адресатів: {0}", Cards.Count);
                    return;
                }

                // Falls back to the first group when no target is pending or the target is gone;
                // an empty group list leaves the cards empty.
                _SelectedMessageGroupID = (PageHeaderFilterList.FirstOrDefault(x => x.Id == selectMessageGroupToID) ?? PageHeaderFilterList[0]).Id;

                // _SelectedMessageGroupID is set first, so FilterChanged, if it runs for this
                // selection, sees no change and leaves filtering to the explicit FilterCards call.
                PageHeaderFilterSelected = (PageHeaderFilterList.FirstOrDefault(x => x.Id == selectMessageGroupToID) ?? PageHeaderFilterList[0]);

                selectMessageGroupToID = null;

                FilterCards();

                // Opens the first message in the selected group from the pending sender; if none
                // matches, null is passed and OpenMessageList does nothing.
                if (selectMessageGroupFromID.HasValue)
                {

                    var messageGroup = MessageGroupModels
                                            .Where(x => x.MessageGroupID == _SelectedMessageGroupID)
                                            .SelectMany(x => x.MessageModels)
                                            .FirstOrDefault(x => x.MessageGroupFromID == selectMessageGroupFromID.Value);

                    selectMessageGroupFromID = null;

                    OpenMessageList(messageGroup);
                }
            }
        }

        /// <summary>
        /// Needs PageHeaderFilterSelected to name a cached group, since First has no fallback; each
        /// card is titled with its message's group name.
        /// </summary>
        private void FilterCards()
        {
            Cards = MessageGroupModels
                        .First(x => x.MessageGroupID == PageHeaderFilterSelected.Id)
                        .MessageModels
                        .Select(x => new MessageCard
                        {
                            Id = x.ID,
                            CardColor = x.IsReceived
                                        ? (Color)Application.Current.Resources["GreenColor"]
                                        : (Color)Application.Current.Resources["OrangeColor"],
                            StatusIconsColor = (Color)Application.Current.Resources["OrangeColor"],

                            Description = x.Message,
                            Title = x.MessageGroupName,
                            TitleFormatted = new FormattedString
                            {
                                Spans =
                                {
                                    new Span{Text = x.MessageGroupName}
                                }
                            },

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
                            Action = () => OpenMessageList(x),                                                        
                            IsReceived = x.IsReceived,
                            AdditionalStatusMessage = x.MessageStatus == MessageStatus.Received ? "Отримано" : "Надіслано"
                        })
                        .ToList() ?? new List<MessageCard>();

            // Counts cards, e.g. five messages in the selected group give "Адресатів: 5".
            Header = string.Format("Адресатів: {0}", Cards.Count);
        }

        /// <summary>
        /// Ignores null; otherwise pushes the thread page non-modally with animation, passing the
        /// selected group's model and ID.
        /// </summary>
        private void OpenMessageList(MessageModel message)
        {
            if (message != null)
            {
                var initData = new MessageListViewModelInitData
                {
                    MessageModel = message,
                    MessageGroupModel = MessageGroupModels.First(x => x.MessageGroupID == PageHeaderFilterSelected.Id),
                    SelectedSenderMessageGroupID = _SelectedMessageGroupID
                };

                CoreMethods.PushPageModel<MessageListViewModel>(initData, false, true);
            }
        }

        /// <summary>
        /// Offers the selected group's recipient filters and preselects the first group of the
        /// first filter, or null when there is none.
        /// </summary>
        public void OnMessageSend()
        {
            if (MessageGroupModels?.Any() == true)
            {

                var recipients = MessageGroupModels
                                .First(x => x.MessageGroupID == _SelectedMessageGroupID)
                                .MessageGroupFilter;

                MessageSendViewModelInitData initData = new MessageSendViewModelInitData
                {
                    Recipients = recipients,
                    SelectedRecipient = recipients.FirstOrDefault()?.MessageGroups?.FirstOrDefault(),
                    SelectedSenderMessageGroupID = _SelectedMessageGroupID
                };

                CoreMethods.PushPageModel<MessageSendViewModel>(initData);
            }
        }


        #region Base Overrides

        /// <summary>
        /// Refilters from the cached groups without fetching, and only when the header selection
        /// differs from the shown group.
        /// </summary>
        protected override async void FilterChanged()
        {
            if (PageHeaderFilterSelected != null && _SelectedMessageGroupID != PageHeaderFilterSelected.Id)
            {
                _SelectedMessageGroupID = PageHeaderFilterSelected.Id;
                FilterCards();
            }
        }

        #endregion


    }
}

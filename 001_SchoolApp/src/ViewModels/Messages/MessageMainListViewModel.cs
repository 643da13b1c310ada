/*
 * Lists the latest messages for one selected addressee group and lets the user open a conversation
 * or start a new one. refreshItems downloads the message groups, merges them into a cached list,
 * picks the group to show and fills the addressee filter. FilterCards then turns the chosen
 * group's messages into list rows. Tapping a row goes through OpenMessageList, which either opens
 * the conversation page or, when the counterpart is not in the group's filter, marks the message
 * read and refreshes. OpenMessage stores pending sender and addressee IDs for the next refresh to
 * consume, and the plus command opens a picker whose choice starts a new conversation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.Messages;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.ViewModels.Messages
{
    public class MessageMainListViewModel : BasePageModel
    {
        #region Members

        /// <summary>
        /// The addressee group whose messages are shown; refreshItems replaces it and
        /// applySelection changes its ID in place.
        /// </summary>
        private SelectedFilter SelectedFilter;
        /// <summary>
        /// Pending request to open the message from this sender group; consumed and cleared by the
        /// next refresh once a group exists.
        /// </summary>
        private int? selectMessageGroupFromID;
        /// <summary>
        /// Pending addressee group to select; it wins over the current selection on the next
        /// refresh and is then cleared.
        /// </summary>
        private int? selectMessageGroupToID;

        #endregion Members

        #region Properties

        private List<MessageGroupListItem> _Items;

        public List<MessageGroupListItem> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Cache kept across refreshes and keyed by MessageGroupID; entries are updated in place
        /// rather than replaced.
        /// </summary>
        private List<MessageGroupModel> MessageGroupModels { get; set; }

        private MessageGroupListItem _SelectedItem;

        public MessageGroupListItem SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
                // Resetting to null after opening re-enters the setter with null, which stops
                // there and clears the highlight so the same row can be tapped again.
                if (SelectedItem != null)
                {
                    OpenMessageList(_SelectedItem.MessageModel);
                    SelectedItem = null;
                }
            }
        }

        private string _Header;

        public string Header
        {
            get => _Header;
            set
            {
                _Header = value;
                RaisePropertyChanged(nameof(Header));
            }
        }

        private bool _RequirePayment;

        public bool RequirePayment
        {
            get => _RequirePayment;
            set
            {
                _RequirePayment = value;
                RaisePropertyChanged(nameof(RequirePayment));
            }
        }

        #endregion Properties

        public override void Init(object initData = null)
        {
            base.Init(initData);
            // refreshItems later casts FilterModel to ItemFilterPickerModel, so this assignment
            // must happen before the first refresh.
            this.FilterModel = new ItemFilterPickerModel();
        }

        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Rebuilt on every appearance; the command opens the new-message picker.
            this.TopMenuCommands = new List<TopMenuCommand>
            {
                new TopMenuCommand("\uF067", new Command(async () => await this.OnMessageSend()))
            };

            using (var busyHelper = new BusyHelper(this, ResourceStrings.Downloading))
            {
                // Without a pending request, the previously chosen addressee is kept when the page
                // reappears.
                if (this.selectMessageGroupToID == null && this.SelectedFilter != null)
                {
                    this.selectMessageGroupToID = this.SelectedFilter.SelectedID;
                }

                // Passing true also refreshes each group's MessageGroupFilter.
                await this.refreshItems(true);
            }
        }

        public async Task OpenMessage(int messageGroupFromID, int messageGroupToID)
        {
            // Both IDs are consumed inside the refresh: the addressee group is selected first,
            // then the sender's message in that group is opened.
            this.selectMessageGroupFromID = messageGroupFromID;
            this.selectMessageGroupToID = messageGroupToID;
            await this.refreshItems(true);
        }

        private async Task refreshItems(bool includeMessageGroupFilter = false)
        {
            await ServiceHelper.GetService<IMessageService>().GetMessageGroupData(includeMessageGroupFilter, (data) =>
            {
                if (data != null)
                {
                    // When payment is required, the method returns before touching the cache,
                    // Items or the filter, so the previous list stays underneath the subscription
                    // flags.
                    if (data.RequirePayment)
                    {
                        this.RequirePayment = true;
                        this.IsEmpty        = false;
                        // Pupils get the pupil subscription flag; every other user type gets the
                        // parent one.
                        if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Pupil)
                        {
                            this.NoPupilSubscription = true;
                        }
                        else
                        {
                            this.NoParentSubscription = true;
                        }
                        return;
                    }
                
                    this.NoPupilSubscription  = false;
                    this.NoParentSubscription = false;
                    this.RequirePayment       = false;
                    this.IsEmpty              = false;
                    this.IsEmptyText          = ResourceStrings.NoDataAvailable;
                    
                    if (this.MessageGroupModels == null)
                    {
                        this.MessageGroupModels = new List<MessageGroupModel>();
                    }

                    foreach (var group in data.MessageGroupModels)
                    {
                        var existing = this.MessageGroupModels.FirstOrDefault(x => x.MessageGroupID == group.MessageGroupID);
                        if (existing != null)
                        {
                            // Updating the existing object keeps references held elsewhere, such
                            // as a SelectedFilter target, pointing at current data.
                            existing.MessageGroupName = group.MessageGroupName;
                            existing.MessageModels = group.MessageModels;
                            // Refreshes without the filter flag, such as the one after a status
                            // change, keep the previously loaded filter.
                            if (includeMessageGroupFilter)
                            {
                                existing.MessageGroupFilter = group.MessageGroupFilter;
                            }
                        }
                        else
                        {
                            this.MessageGroupModels.Add(group);
                        }

                    }
                    // Drops cached groups missing from the response: cache {1, 2} and response {2,
                    // 3} end as {2, 3}, with 2 updated and 3 added.
                    this.MessageGroupModels.RemoveAll(x => !data.MessageGroupModels.Any(m=> m.MessageGroupID == x.MessageGroupID));

                    // With no groups left, Items, Header and SelectedFilter keep their previous
                    // values.
                    if (this.MessageGroupModels.Any())
                    {
                        var things = this.MessageGroupModels.Select(x => new ItemModel()
                        {
                            ItemID = x.MessageGroupID,
                            ItemName = x.MessageGroupName,
                            FilterType = FilterType.None
                        }).ToList();

                        // Precedence is pending addressee, then current selection, then first
                        // group: with groups 4 and 7, a previous selection of 7 stays 7, while a
                        // previous selection of 9 that is no longer present falls back to 4.
                        var selectedItem = things.FirstOrDefault(x => x.ItemID == this.selectMessageGroupToID) ??
                                           things.FirstOrDefault(x => x.ItemID == this.SelectedFilter?.SelectedID) ??
                                           things[0];

                        this.SelectedFilter = new SelectedFilter()
                        {
                            SelectedID = selectedItem.ItemID,
                            SelectedType = selectedItem.FilterType
                        };

                        ((ItemFilterPickerModel)this.FilterModel).Init(things, selectedItem, ResourceStrings.Addressee, ResourceStrings.Addressees, applySelection);
                        // Cleared so later refreshes fall back to the current selection instead of
                        // forcing this group again.
                        this.selectMessageGroupToID = null;

                        this.FilterCards();

                        if (this.selectMessageGroupFromID != null)
                        {
                            // Looks only in the selected group; if no message from that sender is
                            // found, message is null and OpenMessageList ignores it.
                            var message = this.MessageGroupModels
                                              .Where(x => x.MessageGroupID == this.SelectedFilter.SelectedID)
                                              .SelectMany(x => x.MessageModels)
                                              .FirstOrDefault(x => x.MessageGroupFromID == this.selectMessageGroupFromID.Value);

                            // Cleared before opening so a refresh triggered from OpenMessageList
                            // does not open the same message again.
                            this.selectMessageGroupFromID = null;
                            this.OpenMessageList(message);
                        }
                    }
                }

            }, false);
        }

        private void FilterCards()
        {
            // A selected group that is missing from the cache gives an empty list, so Items
            // becomes empty rather than failing.
            var messages = this.MessageGroupModels.FirstOrDefault(x => x.MessageGroupID == this.SelectedFilter.SelectedID)?.MessageModels ?? new List<MessageModel>();
            var items    = new List<MessageGroupListItem>();

            foreach (var message in messages)
            {
                // The counterpart is the sender for received messages and the addressee for sent
                // ones.
                var messageGroupFromID = message.IsReceived ? message.MessageGroupFromID : message.MessageGroupToID;
                var thisGroup = this.MessageGroupModels.FirstOrDefault(x => x.MessageGroupID == this.SelectedFilter.SelectedID)
                                       ?.MessageGroupFilter?.SelectMany(x=>x.MessageGroups)
                                        .FirstOrDefault(x => x.MessageGroupID == messageGroupFromID);

                // Read messages whose counterpart is not in the group's filter are hidden; unread
                // ones still show so they can be tapped and marked read.
                if (thisGroup != null || message.MessageStatus != MessageStatus.Read)
                {
                    // Date uses "MMM dd | HH:mm", for example "Mar 05 | 14:30", with the month
                    // name from the current culture.
                    var item = new MessageGroupListItem()
                    {

                        Message = message.Message,
                        FullName = message.MessageGroupName,
                        Date = message.CreatedDate.ToString("MMM dd | HH:mm"),
                        IsReceived = message.IsReceived,
                        IsNew = !(message.MessageStatus == MessageStatus.Read),
                        MessageModel = message,
                        Avatar = Avatar.GetAvatar(thisGroup?.Users ?? new List<MessageGroupUserModel>())
                    };

                    // Only image, video and file messages set a media flag; any other type leaves
                    // all three false.
                    switch (message.MessageType)
                    {
                        case MessageType.Image:
                            item.IsPhotoMessage = true;
                            break;
                        case MessageType.Video:
                            item.IsVideoMessage = true;
                            break;
                        case MessageType.File:
                            item.IsFileMessage = true;
                            break;
                    }
                    items.Add(item);
                }
            }

            this.Items = items;
            // Counts the visible rows, not the cached groups.
            this.Header = $"{ResourceStrings.NumberOfAddressees}: {this.Items.Count}";

        }

        private void OpenMessageList(MessageModel message)
        {
            // Every guard must pass; otherwise the tap does nothing.
            if (message       != null  &&
                this.SelectedFilter != null  &&
                this.MessageGroupModels != null     &&
                this.MessageGroupModels.Any(x => x.MessageGroupID == this.SelectedFilter.SelectedID))
            {
                var messageGroup       = this.MessageGroupModels.First(x => x.MessageGroupID == this.SelectedFilter.SelectedID);
                var messageGroupFromID = message.IsReceived ? message.MessageGroupFromID : message.MessageGroupToID;
                var selectedMessageGroup = messageGroup
                    .MessageGroupFilter?.SelectMany(x=>x.MessageGroups)
                    .FirstOrDefault(x => x.MessageGroupID == messageGroupFromID);

                // A counterpart found in the group's filter opens the conversation page; the group
                // and the sender ID let that page know which side is writing.
                if (selectedMessageGroup != null)
                {
                    var initData = new MessageListViewModelInitData()
                    {
                        MessageModel             = message,
                        MessageGroupModel        = messageGroup,
                        SelectedSenderMessageGroupID = this.SelectedFilter.SelectedID
                    };
                    this.PushPageModel<MessageListViewModel, MessageListPage>(initData);
                }
                else
                {
                    // With no known counterpart, only unread messages are acted on while online:
                    // the status is changed, notification counts are updated and the list is
                    // refreshed without reloading filters. This is queued on the main thread and
                    // not awaited, so OpenMessageList returns before it finishes.
                    if (message.MessageStatus != MessageStatus.Read && SyncManager.Instance.IsOnlineAndAuthenticated)
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                                                           {
                                                               await ServiceHelper.GetService<IMessageService>().ChangeStatus(messageGroupFromID, this.SelectedFilter.SelectedID);
                                                               ServiceHelper.GetService<Base.Session.ISession>().UpdateNotificationNumbers();
                                                               await this.refreshItems();
                                                           });
                    }
                }
            }
        }

        public async Task OnMessageSend()
        {
            if (MessageGroupModels != null)
            {
                var messageGroup = this.MessageGroupModels.FirstOrDefault(x => x.MessageGroupID == this.SelectedFilter.SelectedID)?.MessageGroupFilter;
                if (messageGroup != null)
                {
                    // One picker section per filter, and one selectable per message group in it,
                    // linked to its section through GroupID = FilterID.
                    var groups = messageGroup.Select(x => new MessageGroupPopupModel()
                    {
                        GroupID = x.FilterID, GroupName = x.FilterName
                    }).ToList();

                    var selectables = messageGroup.SelectMany(x => x.MessageGroups.Select(m => new MessageGroupPopupItemModel()
                    {
                        GroupID = x.FilterID, ItemID = m.MessageGroupID, ItemName = m.MessageGroupName, FilterType = FilterType.None, Avatar = Avatar.GetAvatar(m.Users?? new List<MessageGroupUserModel>())
                    })).ToList();

                    var model = new PickerMessageGroupModel();

                    model.Init(groups, selectables, null, ResourceStrings.Group, ResourceStrings.Addressee, ResourceStrings.Addressees, this.applySelectedResult);

                    // The user's choice comes back through applySelectedResult.
                    await (this.CurrentPage as BasePage).ShowPicker(model);
                }
            }
        }

        private void applySelectedResult(MessageGroupPopupItemModel selectedItem)
        {
            if (selectedItem != null  &&
                this.SelectedFilter != null  &&
                this.MessageGroupModels != null  &&
                this.MessageGroupModels.Any(x => x.MessageGroupID == this.SelectedFilter.SelectedID))
            {

                // A blank outgoing message addressed to the chosen group; IsReceived false makes
                // MessageGroupToID the counterpart, matching how existing messages are treated.
                var initData = new MessageListViewModelInitData()
                {
                    MessageModel = new MessageModel()
                    {
                        MessageGroupToID = selectedItem.ItemID, IsReceived  = false
                    },
                    MessageGroupModel        = this.MessageGroupModels.First(x => x.MessageGroupID == this.SelectedFilter.SelectedID),
                    SelectedSenderMessageGroupID = this.SelectedFilter.SelectedID
                };

                this.PushPageModel<MessageListViewModel, MessageListPage>(initData);

            }
        }

        /// <summary>
        /// Filter picker callback: it edits SelectedFilter in place and rebuilds the rows only when
        /// the ID changes, so choosing the current addressee again does nothing. The work is
        /// synchronous, so it returns a completed task.
        /// </summary>
        private Task applySelection(ItemModel item)
        {

            if (this.SelectedFilter.SelectedID != item.ItemID)
            {
                this.SelectedFilter.SelectedID = item.ItemID;
                this.FilterCards();
            }

            return Task.CompletedTask;
        }


    }
}

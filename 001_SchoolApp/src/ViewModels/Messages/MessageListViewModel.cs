using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using NativeMedia;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.MediaHandlers.Photo;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Messages;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using FileHelper = SchoolApp.Base.Helpers.FileHelper;

namespace SchoolApp.ViewModels.Messages
{
    /// <summary>
    /// Every command property below builds a new Command each time it is read, and each one only
    /// forwards its argument to a private handler further down, where the work and the shared state
    /// changes happen.
    /// </summary>
    public class MessageListViewModel : BasePageModel
    {
        #region Properties

        /// <summary>
        /// Stamped with DateTime.Now inside refreshItems' callback once a full reload has been
        /// processed; paging through GetModeItems leaves it as it was.
        /// </summary>
        public DateTime ItemRefreshedTime { get; set; }

        public override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            // Tells the shared VideoDownloadManager to cancel when the page goes away, after the
            // base handling has run.
            VideoDownloadManager.Instance.Cancel();
        }

        public ICommand SendMessageCommand
        {
            get
            {
                // OnSendMessage is async void, so the command returns before the send finishes;
                // the _IsSending check inside it makes a second tap during a send return at once.
                return new Command(() =>
                {
                    OnSendMessage();
                });
            }
        }

        public ICommand SendPhotoCommand
        {
            get
            {
                // Opens the image picker; the images the user picks are handed to ProcessPhotos as
                // a list.
                return new Command(async () =>
                {
                    await OnSendPhoto();
                });
            }
        }

        public ICommand TakePhotoCommand
        {
            get
            {
                return new Command(() =>
                {
                    // OnTakePhoto is async void and catches its own errors, so nothing is awaited
                    // or caught here.
                    OnTakePhoto();
                });
            }
        }

        public ICommand SendVideoCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Opens the video picker; ProcessVideo then sends only the first video of the
                    // returned list.
                    await OnSendVideo();
                });
            }
        }

        public ICommand SendFileCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Forwards to OnSendFile, which shows its own busy indicator and reports its
                    // errors to Sentry.
                    OnSendFile();
                });
            }
        }

        public ICommand ReactToMessageCommand
        {
            get
            {
                // The bound MessageReaction carries both the message id and the reaction id that
                // OnReactToMessage sends to the server.
                return new Command<MessageReaction>(async (MessageReaction model) =>
                {
                    await OnReactToMessage(model);
                });
            }
        }
        public ICommand ShowUsersForSelectedReactionCommand
        {
            get
            {
                // Shows who chose a reaction; nothing opens when the reaction's UserList is null
                // or empty.
                return new Command<MessageReaction>(async (MessageReaction model) =>
                {
                    await ShowUsersForSelectedReaction(model);
                });
            }
        }

        public ICommand EditMessageCommand
        {
            get
            {
                // Puts the tapped message into the editor, so the next OnSendMessage updates that
                // message instead of posting a new one.
                return new Command<MessageListItem>((MessageListItem model) =>
                {
                    OnEditMessage(model);
                });
            }
        }

        public ICommand CancelEditingCommand
        {
            get
            {
                // Leaves edit mode and empties the editor without contacting the server.
                return new Command(() =>
                {
                    OnCancelEditing();
                });
            }
        }

        public ICommand ReplyMessageCommand
        {
            get
            {
                // Makes the tapped message the reply target and takes its reaction template for
                // the next sent items.
                return new Command<MessageListItem>((MessageListItem model) =>
                {
                    OnReplyMessage(model);
                });
            }
        }

        public ICommand CancelReplyingCommand
        {
            get
            {
                // Clears the reply target; the reaction template taken from it and
                // ReplyContentType keep their values.
                return new Command(() =>
                {
                    OnCancelReplying();
                });
            }
        }

        public ICommand DeleteMessageCommand
        {
            get
            {
                // Asks for confirmation and deletes on the server before removing the item
                // locally.
                return new Command<MessageListItem>((MessageListItem model) =>
                {
                    OnDeleteMessage(model);
                });
            }
        }

        public ICommand ViewMessageCommand
        {
            get
            {
                // Opens the attachment recorded while the popup was visible, or the message's
                // first file when none was recorded.
                return new Command<MessageListItem>((MessageListItem model) =>
                {
                    OnViewMessage(model);
                });
            }
        }

        public ICommand ShareMessageCommand
        {
            get
            {
                // Shares the attachment recorded while the popup was visible, or the message's
                // first file.
                return new Command<MessageListItem>(async (MessageListItem model) =>
                {
                    await OnShareMessage(model);
                });
            }
        }

        public ICommand CopyMessageCommand
        {
            get
            {
                // Copies only the message text to the clipboard.
                return new Command<MessageListItem>((MessageListItem model) =>
                {
                    OnCopyMessage(model);
                });
            }
        }

        /// <summary>
        /// Raised after the list changed (full reload, send, edit, delete) so the view can redraw
        /// or scroll; after a full reload it is posted to the main thread with a 50 ms delay
        /// instead of being called directly.
        /// </summary>
        public Action OnItemsRefreshed;

        /// <summary>
        /// Raised at the end of each popup action handler, including when its message argument is
        /// null, so the view can close the popup.
        /// </summary>
        public Action OnPopupItemSelected;

        /// <summary>
        /// Called by ScrollToMessageCommand with the loaded item that a reply points to; not called
        /// when that message could not be loaded.
        /// </summary>
        public Action<MessageListItem> ScrollToMessageAction;

        private ObservableCollection<MessageListItem> _Messages;
        /// <summary>
        /// Oldest message first: processMessages places each loaded batch above the existing items
        /// and the send paths append at the end. Replacing the collection raises a property change,
        /// while Add, Insert, Remove and Clear rely on the collection's own notifications.
        /// </summary>
        public ObservableCollection<MessageListItem> Messages
        {
            get => _Messages;
            set
            {
                _Messages = value;
                RaisePropertyChanged(nameof(Messages));
            }
        }

        private string _NewText;
        /// <summary>
        /// Editor text: sent as a text message, sent along as the message text of photo, video and
        /// file messages, and filled with the message text while editing.
        /// </summary>
        public string NewText
        {
            get { return _NewText; }
            set
            {
                _NewText = value;
                RaisePropertyChanged(nameof(NewText));
            }
        }

        private string _ReplyMessage;
        /// <summary>
        /// Text of the message being replied to; copied into the Reply of the item added after a
        /// successful send.
        /// </summary>
        public string ReplyMessage
        {
            get { return _ReplyMessage; }
            set
            {
                _ReplyMessage = value;
                RaisePropertyChanged(nameof(ReplyMessage));
            }
        }
        private string _ReplyMessageTo;
        /// <summary>
        /// Label built by OnReplyMessage from the ReplyTo resource and the sender name, or the
        /// picker's first avatar name when the message has no User.
        /// </summary>
        public string ReplyMessageTo
        {
            get { return _ReplyMessageTo; }
            set
            {
                _ReplyMessageTo = value;
                RaisePropertyChanged(nameof(ReplyMessageTo));
            }
        }
        private MessageType _ReplyContentType;
        /// <summary>
        /// Images, Videos or File for those message types and Text for any other, set by
        /// OnReplyMessage; OnCancelReplying leaves it unchanged.
        /// </summary>
        public MessageType ReplyContentType
        {
            get { return _ReplyContentType; }
            set
            {
                _ReplyContentType = value;
                RaisePropertyChanged(nameof(ReplyContentType));
            }
        }

        private ExtendedFileStorageModel _ReplyMessageFile;
        /// <summary>
        /// First file of the replied message, or null when it has none; becomes the File of the
        /// local item's Reply.
        /// </summary>
        public ExtendedFileStorageModel ReplyMessageFile
        {
            get { return _ReplyMessageFile; }
            set
            {
                _ReplyMessageFile = value;
                RaisePropertyChanged(nameof(ReplyMessageFile));
            }
        }

        private int? _ReplyMessageId;
        /// <summary>
        /// Non-null only while a reply is set up; its value is sent as ReplyMessageID and decides
        /// whether the locally added item gets a Reply.
        /// </summary>
        public int? ReplyMessageId
        {
            get { return _ReplyMessageId; }
            set
            {
                _ReplyMessageId = value;
                RaisePropertyChanged(nameof(ReplyMessageId));
            }
        }

        private bool _HasTemplateReactions;
        /// <summary>
        /// Taken from the replied message's HasReactions and used as HasReactions for every item
        /// sent after that, until another reply replaces it.
        /// </summary>
        public bool HasTemplateReactions
        {
            get { return _HasTemplateReactions; }
            set
            {
                _HasTemplateReactions = value;
                RaisePropertyChanged(nameof(HasTemplateReactions));
            }
        }

        private List<MessageReaction> _AllTemplateReactions;
        /// <summary>
        /// Holds the replied message's own AllReactions list, not a copy; CopyTemplateReactions
        /// builds fresh per-message lists from it so reacting to a sent item does not alter the
        /// replied message.
        /// </summary>
        public List<MessageReaction> AllTemplateReactions
        {
            get { return _AllTemplateReactions; }
            set
            {
                _AllTemplateReactions = value;
                RaisePropertyChanged(nameof(AllTemplateReactions));
            }
        }

        private bool _IsReplyingMode;
        /// <summary>
        /// Independent of IsEditingMode; when both are set, OnSendMessage takes the edit branch and
        /// no ReplyMessageID goes to the server.
        /// </summary>
        public bool IsReplyingMode
        {
            get => _IsReplyingMode;
            set
            {
                _IsReplyingMode = value;
                RaisePropertyChanged(nameof(IsReplyingMode));
            }
        }

        private bool _IsEditingMode;
        /// <summary>
        /// While true, OnSendMessage updates _SelectedMessage instead of posting a new message.
        /// </summary>
        public bool IsEditingMode
        {
            get => _IsEditingMode;
            set
            {
                _IsEditingMode = value;
                RaisePropertyChanged(nameof(IsEditingMode));
            }
        }

        private bool _IndicatorIsVisible;
        public bool IndicatorIsVisible
        {
            get => _IndicatorIsVisible;
            set
            {
                _IndicatorIsVisible = value;
                RaisePropertyChanged(nameof(IndicatorIsVisible));
            }
        }

        private double _MaximumEditorSize;
        /// <summary>
        /// Set in Init to a third of App.ScreenHeight; a screen height of 900 gives 300.
        /// </summary>
        public double MaximumEditorSize
        {
            get => _MaximumEditorSize;
            set
            {
                _MaximumEditorSize = value;
                RaisePropertyChanged(nameof(MaximumEditorSize));
            }
        }

        private bool _IsMaxHeightReached;
        public bool IsMaxHeightReached
        {
            get => _IsMaxHeightReached;
            set
            {
                _IsMaxHeightReached = value;
                RaisePropertyChanged(nameof(IsMaxHeightReached));
            }
        }

        /// <summary>
        /// Group data passed in through Init; its MessageGroupFilter list feeds the picker and is
        /// searched again by every send path to find the addressee group.
        /// </summary>
        private MessageGroupModel _MessageGroupModel;
        /// <summary>
        /// The message that opened the page; read only in Init to choose the first addressee.
        /// </summary>
        private MessageModel _MessageModel;
        /// <summary>
        /// Sender group id sent with every load, status, send, edit and delete request.
        /// </summary>
        private int _SelectedSenderMessageGroupID;
        /// <summary>
        /// Set after the first ViewIsAppearing load, so later appearances of the page do not reload
        /// the list.
        /// </summary>
        private bool _IsInitialized = false;
        /// <summary>
        /// SelectedID is the addressee group id used for loading, status changes and sending;
        /// applySelection changes it when the picker selection changes.
        /// </summary>
        private SelectedFilter SelectedFilter;
        /// <summary>
        /// Paging cursor: the smallest message ID of the last loaded batch when that batch had 20
        /// or more messages, otherwise null, which means no older page is requested.
        /// </summary>
        private int? lastID;
        public bool HasMoreMessages => lastID.HasValue;
        /// <summary>
        /// False while a load or page request is running and set to true inside its callback once
        /// the batch has been processed.
        /// </summary>
        public bool IsRefreshed { get; private set; } = false;

        /// <summary>
        /// Set during text, photo and video sends and cleared when they finish or fail; only
        /// OnSendMessage checks it and returns early while it is true.
        /// </summary>
        private bool _IsSending = false;
        /// <summary>
        /// Attachment tapped while the message popup was visible; OnViewMessage and OnShareMessage
        /// use it and then set it back to null.
        /// </summary>
        private ExtendedFileStorageModel _SelectedFileStorageModel;
        /// <summary>
        /// The message being edited; cleared when editing is cancelled or the edit succeeds.
        /// </summary>
        private MessageListItem _SelectedMessage;

        #endregion

        #region Init

        public override void Init(object initData)
        {
            // Messages is created before base.Init, so the collection is never null during the
            // first load.
            Messages = new ObservableCollection<MessageListItem>();

            base.Init(initData);

            // The cast result is not checked: initData must be a MessageListViewModelInitData,
            // otherwise reading data.MessageGroupModel throws.
            var data = initData as MessageListViewModelInitData;

            _MessageGroupModel = data.MessageGroupModel;
            _MessageModel = data.MessageModel;
            _SelectedSenderMessageGroupID = data.SelectedSenderMessageGroupID;

            // A third of the screen height is the editor's maximum size, e.g. 900 becomes 300.
            MaximumEditorSize = (App.ScreenHeight / 3);


            FilterModel = new PickerMessageGroupModel();

            // One picker group per filter, keyed by FilterID and named by FilterName.
            var content = _MessageGroupModel.MessageGroupFilter.Select(x =>
            {
                return new MessageGroupPopupModel
                {
                    GroupID = x.FilterID,
                    GroupName = x.FilterName
                };
            }).ToList();

            // Flattens every message group of every filter into one item list; each item keeps its
            // filter's FilterID as GroupID, matching the GroupID of the group entries built above,
            // and a null Users list is treated as empty for the avatar.
            List<MessageGroupPopupItemModel> items = _MessageGroupModel.MessageGroupFilter.SelectMany(x => x.MessageGroups.Select(m => new MessageGroupPopupItemModel
            {
                GroupID = x.FilterID,
                ItemID = m.MessageGroupID,
                ItemName = m.MessageGroupName,
                FilterType = FilterType.None,
                Avatar = Avatar.GetAvatar(m.Users ?? new List<MessageGroupUserModel>())
            })).ToList();

            // For a received message the first addressee is the group it came from; for a sent
            // one, the group it went to.
            var firstIdMessageGroup = _MessageModel.IsReceived
                ? _MessageModel.MessageGroupFromID
                : _MessageModel.MessageGroupToID;

            // Falls back to the first item when that group is not among the filters; with no items
            // at all, First throws.
            MessageGroupPopupItemModel firstItem = items.FirstOrDefault(x => x.ItemID == firstIdMessageGroup) ?? items.First();
            // This SelectedFilter is what loads and sends read; the picker gets applySelection so
            // it can report later choices.
            SelectedFilter = new SelectedFilter()
            {
                SelectedID = firstItem.ItemID,
                SelectedType = firstItem.FilterType
            };

            (FilterModel as PickerMessageGroupModel).Init(content, items, firstItem, ResourceStrings.Group, ResourceStrings.Addressee, ResourceStrings.Addressees, applySelection);
        }
        #endregion

        #region Functions

        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            if (_IsInitialized == false)
            {
                using (new BusyHelper(this, ResourceStrings.Downloading))
                {
                    // Messages are fetched before the status change is requested.
                    await refreshItems();
                    // changeMessageStatus is async void, so the busy scope can close before its
                    // status request has finished.
                    changeMessageStatus();
                }
                _IsInitialized = true;
            }
        }

        /// <summary>
        /// Full reload of the current conversation: processMessages with refresh true clears
        /// Messages first and then schedules OnItemsRefreshed. Nothing happens while FilterModel is
        /// null.
        /// </summary>
        private async Task refreshItems()
        {
            if (FilterModel != null)
            {
                IsRefreshed = false;
                // The service hands its result to the callback instead of returning it;
                // IsRefreshed and ItemRefreshedTime are only updated there, so they stay as they
                // were if the callback is never invoked.
                await ServiceHelper.GetService<IMessageService>().GetMessageGroupMessages(_SelectedSenderMessageGroupID, SelectedFilter.SelectedID, async (messages) =>
                {
                    await processMessages(messages, true);
                    ItemRefreshedTime = DateTime.Now;
                    IsRefreshed = true;
                });
            }
        }

        public ICommand ScrollToMessageCommand
        {
            get
            {
                // Takes the id of the message a reply points to, loads older pages until it is
                // present, and then asks the view to scroll to it.
                return new Command<int>(async (int replyId) =>
                {
                    var item = await EnsureMessageIsLoaded(replyId);

                    if (item != null)
                    {
                        ScrollToMessageAction?.Invoke(item);
                    }
                });
            }
        }

        /// <summary>
        /// Returns the item with replyId, loading older pages when needed, or null when it is still
        /// missing after the loop stops.
        /// </summary>
        public async Task<MessageListItem> EnsureMessageIsLoaded(int replyId)
        {
            int attempts = 0;
            // Loads one page per pass and stops when lastID is null or after 30 pages; with full
            // pages of 20, a message 45 places back from the newest is found after two extra pages
            // (20, then 40, then 60 loaded).
            while (Messages.All(m => m.Id != replyId))
            {
                if (!lastID.HasValue || attempts >= 30)
                {
                    break;
                }
                await GetModeItems();
                attempts++;
            }
            return Messages.FirstOrDefault(m => m.Id == replyId);
        }

        #region Reactions
        /// <summary>
        /// Sends the change to the server, then applies the returned increments and decrements to
        /// the message's reaction lists locally instead of reloading the message.
        /// </summary>
        private async Task OnReactToMessage(MessageReaction messageReaction)
        {
            if (messageReaction != null)
            {
                // The current user is matched by FullName, the same kind of name stored in each
                // reaction's UserList.
                string currentUser = AccountManager.Instance.CurrentUser.FullName;
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    MessageChangeReactionModel model = new MessageChangeReactionModel
                    {
                        MessageID = messageReaction.MessageID,
                        Reaction = messageReaction.ReactionID
                    };

                    // A null answer or a null Content leaves the local reactions unchanged.
                    var answer = await ServiceHelper.GetService<IMessageService>().ChangeReaction(model);
                    if (answer?.Content != null)
                    {
                        var message = Messages.FirstOrDefault(x => x.Id == messageReaction.MessageID);
                        if (message != null)
                        {
                            var reactions = message.AllReactions ?? new List<MessageReaction>();
                            // Each returned entry says whether a reaction went up or down; e.g.
                            // reaction 2 with IsIncrement true adds the user once and raises Count
                            // from 3 to 4, while false removes the user and lowers Count. Reaction
                            // ids the message does not have are skipped.
                            foreach (var reaction in answer.Content.ChangeReactions ?? new List<MessageChangeReactionItemResultModel>())
                            {
                                var reactionToChange = reactions.FirstOrDefault(x => x.ReactionID == reaction.Reaction);
                                if (reactionToChange != null)
                                {
                                    if (reaction.IsIncrement)
                                    {
                                        // The name is added at most once, but Count always changes
                                        // by one, so Count follows the server's answer rather than
                                        // the length of UserList.
                                        if (!reactionToChange.UserList.Contains(currentUser)) reactionToChange.UserList.Add(currentUser);
                                        reactionToChange.Count += 1;
                                    }
                                    else
                                    {
                                        if (reactionToChange.UserList.Contains(currentUser)) reactionToChange.UserList.Remove(currentUser);
                                        reactionToChange.Count -= 1;
                                    }
                                }
                            }

                            // AllReactions is read with the null-forgiving operator. This relies
                            // on processMessages always setting a non-null list. Items created by
                            // the send paths take copies of AllTemplateReactions instead (their
                            // own message id, no users), which are null until a reply has been
                            // started.
                            foreach (var reaction in message.AllReactions!)
                            {
                                // Recomputed for every reaction after the update, because one
                                // change can add the user to one reaction and remove them from
                                // another.
                                reaction.IsMyReaction = reaction.UserList?.Contains(currentUser) ?? false;
                            }

                            // VisibleReactions is rebuilt from AllReactions, so after a reaction
                            // change both lists hold the same objects, while processMessages
                            // creates separate ones.
                            message.VisibleReactions = message.AllReactions!.Where(r => r.Count > 0).ToList();
                            message.HasReactions = message.VisibleReactions!.Any();
                        }
                    }


                    // Runs inside the busy scope whether or not the server answered, so the
                    // caller's completion step happens after a failed request too.
                    messageReaction.OnCompleted?.Invoke();
                }
            }
        }

        private async Task ShowUsersForSelectedReaction(MessageReaction messageReaction)
        {
            // Shows the names separated by commas in an information popup titled with the Reaction
            // resource and the reaction name.
            if (messageReaction.UserList?.Any() ?? false)
            {
                await PopupPageNavigation.NavigateAsync(
                    new InformationPopupPage(
                        new InformationViewModel(
                            ResourceStrings.Reaction + " " + messageReaction.Name, String.Join(", ", messageReaction.UserList), true)
                    )
                );
            }
        }

        #endregion

        /// <summary>
        /// Loads the page older than lastID and adds it above the current items without clearing
        /// them; it does nothing once lastID is null, which is how EnsureMessageIsLoaded's loop
        /// ends.
        /// </summary>
        public async Task GetModeItems()
        {
            if (FilterModel != null && lastID != null)
            {
                IsRefreshed = false;
                await ServiceHelper.GetService<IMessageService>().GetAdditionalMessageGroupMessages(_SelectedSenderMessageGroupID, SelectedFilter.SelectedID, lastID.Value, async (messages) =>
                {
                    await processMessages(messages, false);
                    IsRefreshed = true;
                });
            }
        }

        /// <summary>
        /// Turns one server batch into list items. A null batch changes nothing, not even lastID;
        /// refresh decides whether existing items are cleared first.
        /// </summary>
        private async Task processMessages(List<UserMessageViewModel> messages, bool refresh)
        {
            if (messages != null)
            {
                bool requireRefresh = false;
                // Only a full reload clears the existing items, and only that case later schedules
                // OnItemsRefreshed.
                if (refresh || Messages == null)
                {
                    if (Messages == null)
                    {
                        Messages = new ObservableCollection<MessageListItem>();
                    }

                    else
                    {
                        Messages.Clear();
                    }
                    requireRefresh = true;
                }

                string currentUser = AccountManager.Instance.CurrentUser.FullName;

                // Skips messages already in Messages by ID and removed ones, then sorts newest
                // first; together with the Insert(0, …) loop below, this puts the batch above the
                // existing items in oldest-first order.
                List<MessageListItem> messageList = messages.Where(x => !Messages.Any(m => m.Id == x.ID) && !x.IsRemoved).OrderByDescending(x => x.CreatedDate).Select(x =>
                {
                    // AllReactions keeps every reaction the server sent, with Index as its
                    // position in that list and Count as its number of selected users;
                    // VisibleReactions keeps only reactions with at least one user and sets
                    // IsMyReaction by FullName. Both point at the server's SelectedUsers lists but
                    // are separate MessageReaction objects, and a reply is copied into a
                    // MessageReply only when the server sent one.
                    var messageItem = new MessageListItem
                    {
                        Id = x.ID,
                        Message = x.Message,
                        CreatedDate = x.CreatedDate.ToString("dd.MM.yyyy | HH:mm"),
                        User = x.Sender,
                        IsReceived = x.IsReceived,
                        IsStatusReceived = x.MessageStatus == MessageStatus.Viewed,
                        MessageType = x.MessageType,
                        Files = x.Files.ToExtendedList(),
                        ShowPhotoCommand = new Command<ExtendedFileStorageModel>(OnShowPhoto),
                        ShowVideoCommand = new Command<ExtendedFileStorageModel>(OnShowVideo),
                        ShowFileCommand = new Command<ExtendedFileStorageModel>(OnShowFile),
                        ScrollToMessageCommand = ScrollToMessageCommand,
                        HasReactions = x.Reactions?.Any() ?? false,
                        AllReactions = x.Reactions?.Select(reaction => new MessageReaction()
                        {
                            MessageID = x.ID,
                            ReactionID = reaction.ReactionID,
                            Name = reaction.ReactionName,
                            UserList = reaction.SelectedUsers,
                            Count = reaction.SelectedUsers.Count,
                            Index = x.Reactions.IndexOf(reaction)
                        }).ToList() ?? new List<MessageReaction>(),
                        VisibleReactions = x.Reactions?.Where(r => r.SelectedUsers.Count > 0).Select(reaction => new MessageReaction()
                        {
                            MessageID = x.ID,
                            ReactionID = reaction.ReactionID,
                            Name = reaction.ReactionName,
                            UserList = reaction.SelectedUsers,
                            Count = reaction.SelectedUsers.Count,
                            Index = x.Reactions.IndexOf(reaction),
                            IsMyReaction = reaction.SelectedUsers.Contains(currentUser)
                        }).ToList() ?? new List<MessageReaction>(),
                        HasReply = x.ReplyMessage != null,
                        Reply = x.ReplyMessage == null ? null : new MessageReply
                        {
                            Id = x.ReplyMessage.ID,
                            Message = x.ReplyMessage.Message,
                            File = x.ReplyMessage.File?.ToExtended(),
                            UserFrom = x.ReplyMessage.UserFrom
                        }
                    };

                    return messageItem;
                }).ToList() ?? new List<MessageListItem>();

                // Attachments are filled from Files only for image and video messages; other types
                // keep their files only in Files.
                foreach (var item in messageList)
                {
                    item.Attachments = new AttachmentsModel();
                    if (item.MessageType == MessageType.Images)
                    {
                        item.Attachments.Photos = new ObservableCollection<ExtendedFileStorageModel>(item.Files);
                    }

                    if (item.MessageType == MessageType.Videos)
                    {
                        item.Attachments.Videos = new ObservableCollection<ExtendedFileStorageModel>(item.Files);
                    }

                    // Both refreshes run for every item, whatever its type.
                    item.Attachments.RefreshPhotos();
                    item.Attachments.RefreshVideos();
                }

                // Every video of the batch is downloaded, one after another, before any item of
                // the batch is added to Messages.
                var listOfNonDownloadedVideos = messageList.SelectMany(x => x.Attachments.Videos).ToList();

                foreach (var video in listOfNonDownloadedVideos)
                {
                    await video.Download();
                }

                // Example: existing [m5, m6] and a batch sorted m3, m2, m1; inserting each at
                // index 0 gives [m1, m2, m3, m5, m6].
                foreach (var item in messageList)
                {
                    Messages.Insert(0, item);
                }

                // The count uses the raw batch, including skipped and removed messages: IDs 101 to
                // 120 set lastID to 101, which GetModeItems passes on the next request; a batch of
                // 7 sets it to null and HasMoreMessages becomes false.
                if (messages.Count >= 20)
                {
                    lastID = messages.Min(x => x.ID);
                }
                else
                {
                    lastID = null;
                }

                if (requireRefresh)
                {
                    // NOTE: Asigurarea ca momentul cand se apeleaza OnItemsRefreshed este dupa ce se termina de desenat pe ecran lista
                    MainThread.BeginInvokeOnMainThread(async () => {
                        await Task.Delay(50);
                        OnItemsRefreshed?.Invoke();
                    });
                }
            }
        }

        /// <summary>
        /// Only when FilterModel exists and SyncManager reports online and authenticated: requests
        /// the status change for the selected addressee and sender group, then updates notification
        /// numbers, passing ConnectionMissingAction.InternetConnectionPage.
        /// </summary>
        private async void changeMessageStatus()
        {
            if (FilterModel != null && SyncManager.Instance.IsOnlineAndAuthenticated)
            {
                await ServiceHelper.GetService<IMessageService>().ChangeStatus(SelectedFilter.SelectedID, _SelectedSenderMessageGroupID);

                ServiceHelper.GetService<Base.Session.ISession>().UpdateNotificationNumbers(false, ConnectionMissingAction.InternetConnectionPage);
            }
        }

        /// <summary>
        /// Picker callback: reloads only when a different addressee is chosen; picking the current
        /// one only shows and hides the busy indicator. SelectedType keeps the value set in Init.
        /// </summary>
        private async void applySelection(MessageGroupPopupItemModel item)
        {
            using (new BusyHelper(this, ""))
            {
                if (SelectedFilter.SelectedID != item.ItemID)
                {
                    SelectedFilter.SelectedID = item.ItemID;

                    await refreshItems();
                }
            }
        }

        #endregion

        #region General Actions

        /// <summary>
        /// Either updates the message being edited or posts a new text message to the selected
        /// addressee, under a loading dialog that closes when the using block ends.
        /// </summary>
        public async void OnSendMessage()
        {
            // Blank or whitespace-only text is never sent, and a call made while _IsSending is
            // true returns without doing anything.
            if (string.IsNullOrWhiteSpace(NewText) || _IsSending)
            {
                return;
            }

            using (UserDialogs.Instance.Loading(ResourceStrings.Sending, null, null, true))
            {
                _IsSending = true;

                //edit post
                if (this.IsEditingMode && this._SelectedMessage != null)
                {
                    // Sends the new text for the edited message together with the sender group id.
                    var editMessageTask = ServiceHelper.GetService<IMessageService>().UpdateGroupMessage(new UpdateMessageModel
                    {
                        MessageID = _SelectedMessage.Id,
                        Message = this.NewText,
                        MessageGroupFromID = _SelectedSenderMessageGroupID
                    });
                    var result = await editMessageTask;

                    // On a false or missing answer the text and edit mode stay, so the user can
                    // send again.
                    if (result?.Content ?? false)
                    {
                        this._SelectedMessage.Message = this.NewText;

                        this.IsEditingMode = false;
                        this._SelectedMessage = null;
                        this.NewText = "";

                        this.OnItemsRefreshed?.Invoke();
                    }
                }
                //post new message
                else
                {
                    // The addressee group is looked up again among all filters by
                    // SelectedFilter.SelectedID; when none matches, nothing is sent and the editor
                    // keeps its text.
                    var content = _MessageGroupModel?.MessageGroupFilter?.SelectMany(x => x.MessageGroups).FirstOrDefault(x => x.MessageGroupID == SelectedFilter?.SelectedID);

                    if (content != null)
                    {
                        SendMessageModel messageModel = new SendMessageModel
                        {
                            Message = NewText,
                            MessageGroupFromID = _SelectedSenderMessageGroupID,
                            MessageGroupoToID = content.MessageGroupID,
                            ReplyMessageID = this.ReplyMessageId
                        };

                        // A positive Content is the new message id; zero, a negative value or no
                        // answer leaves the list, the editor and the reply state unchanged.
                        var answer = await ServiceHelper.GetService<IMessageService>().SendGroupMessage(messageModel);

                        if (answer?.Content > 0)
                        {
                            // Appended at the end, where the newest messages are. The item is
                            // built from NewText and the reply fields, so it has to exist before
                            // NewText is emptied and OnCancelReplying clears the reply state.
                            this.Messages.Add(new MessageListItem
                            {
                                CreatedDate = DatetimeHelper.GetTimeZoneNowTime().ToString("dd.MM.yyyy | HH:mm"),
                                Id = answer.Content,
                                IsReceived = false,
                                Message = NewText,
                                IsStatusReceived = false,
                                MessageType = MessageType.Text,
                                Attachments = new AttachmentsModel(),
                                ShowPhotoCommand = new Command<ExtendedFileStorageModel>(OnShowPhoto),
                                ShowVideoCommand = new Command<ExtendedFileStorageModel>(OnShowVideo),
                                ScrollToMessageCommand = ScrollToMessageCommand,
                                HasReactions = HasTemplateReactions,
                                AllReactions = CopyTemplateReactions(answer.Content),
                                User = AccountManager.Instance.CurrentUser.FullName,
                                HasReply = this.ReplyMessageId != null,
                                Reply = this.ReplyMessageId == null ? null : new MessageReply()
                                {
                                    Id = this.ReplyMessageId.Value,
                                    Message = this.ReplyMessage,
                                    File = this.ReplyMessageFile!,
                                    UserFrom = (FilterModel as PickerMessageGroupModel)?.SelectedItem?.Avatar?.FirstOrDefault()?.PersonName ?? ""
                                }
                            });

                            this.NewText = "";
                            this.OnCancelReplying();
                            this.OnItemsRefreshed?.Invoke();
                        }
                    }
                }

                // Cleared after either branch, including when the server refused the edit or the
                // send.
                _IsSending = false;
            }
        }

        /// <summary>
        /// A sent message gets its own copy of the reaction template, with no users, so reacting to
        /// it does not change the message the template was taken from.
        /// </summary>
        private List<MessageReaction> CopyTemplateReactions(int messageID)
        {
            // Returns null when no template was taken. A template of 3 reactions and an answer id
            // of 512 give 3 reactions with MessageID 512, empty user lists and Count 0, keeping
            // ReactionID, Name and Index.
            return AllTemplateReactions?.Select(r => new MessageReaction
            {
                MessageID = messageID,
                ReactionID = r.ReactionID,
                Name = r.Name,
                UserList = new List<string>(),
                Count = 0,
                Index = r.Index
            }).ToList();
        }

        /// <summary>
        /// The picker hands the chosen images to ProcessPhotos.
        /// </summary>
        private async Task OnSendPhoto()
        {
            await FileHelper.Pick(ProcessPhotos, MediaFileType.Image, false);
        }

        /// <summary>
        /// Uploads the picked images, sends one Images message listing the stored files, and
        /// appends a local item for it; errors are caught and reported to Sentry.
        /// </summary>
        private async Task ProcessPhotos(List<IMediaFile> images)
        {
            if (images?.Any() ?? false)
            {
                using (new BusyHelper(this, ResourceStrings.Downloading))
                {
                    try
                    {
                        // While this is set, OnSendMessage refuses text sends.
                        _IsSending = true;

                        var content = _MessageGroupModel?.MessageGroupFilter?.SelectMany(x => x.MessageGroups).FirstOrDefault(x => x.MessageGroupID == SelectedFilter?.SelectedID);

                        if (content != null)
                        {
                            var messageModel = new SendMessageFilesModel
                            {
                                Message = NewText,
                                MessageGroupFromID = _SelectedSenderMessageGroupID,
                                MessageGroupoToID = content.MessageGroupID,
                                Files = new List<FileStorageModel>(),
                                MessageType = MessageType.Images,
                                ReplyMessageID = this.ReplyMessageId
                            };

                            // Each image is uploaded on its own; uploads that return null are left
                            // out, so a message can list fewer files than were picked.
                            foreach (var image in images)
                            {
                                using (var stream = await image.OpenReadAsync())
                                {
                                    var ext = image.GetExtension();
                                    var name = image.GetFileName("Img");

                                    // SchoolId falls back to 0 when it has no value.
                                    FileStorageModel file = await new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault()).StoreImageStream("0", stream, StoreFileType.Message, name, ext);
                                    if (file != null)
                                    {
                                        messageModel.Files.Add(file);
                                    }
                                }
                            }

                            // When no file was stored, nothing is sent and no item is added.
                            if (messageModel.Files.Any())
                            {
                                ExchangeResult<int> answer = await ServiceHelper.GetService<IMessageService>().SendGroupMessageFiles(messageModel);

                                if (answer?.Content > 0)
                                {
                                    // Shows all stored files as photos and takes HasReactions, the
                                    // reaction copies and the reply data from the current reply
                                    // state, as OnSendMessage does.
                                    MessageListItem item = new MessageListItem
                                    {
                                        CreatedDate = DateTime.Now.ToString("dd.MM.yyyy | HH:mm"),
                                        Id = answer.Content,
                                        IsReceived = false,
                                        Message = "Фото",
                                        IsStatusReceived = false,
                                        Files = messageModel.Files.ToExtendedList(),
                                        Attachments = new AttachmentsModel
                                        {
                                            Files = new ObservableCollection<ExtendedFileStorageModel>(),
                                            Photos = new ObservableCollection<ExtendedFileStorageModel>(messageModel.Files.ToExtendedList()),
                                            Videos = new ObservableCollection<ExtendedFileStorageModel>()
                                        },
                                        MessageType = MessageType.Images,
                                        ShowPhotoCommand = new Command<ExtendedFileStorageModel>(OnShowPhoto),
                                        ShowVideoCommand = new Command<ExtendedFileStorageModel>(OnShowVideo),
                                        ScrollToMessageCommand = ScrollToMessageCommand,
                                        HasReactions = HasTemplateReactions,
                                        AllReactions = CopyTemplateReactions(answer.Content),
                                        User = AccountManager.Instance.CurrentUser.FullName,
                                        HasReply = this.ReplyMessageId != null,
                                        Reply = this.ReplyMessageId == null ? null : new MessageReply()
                                        {
                                            Id = this.ReplyMessageId.Value,
                                            Message = this.ReplyMessage,
                                            File = this.ReplyMessageFile!,
                                            UserFrom = (FilterModel as PickerMessageGroupModel)?.SelectedItem?.Avatar?.FirstOrDefault()?.PersonName ?? ""
                                        }
                                    };

                                    item.Attachments.RefreshPhotos();

                                    this.Messages.Add(item);
                                    this.OnCancelReplying();
                                    this.OnItemsRefreshed?.Invoke();
                                }
                            }
                        }

                        // _IsSending is reset on the normal path and in the catch, where the error
                        // is reported to Sentry instead of being rethrown.
                        _IsSending = false;
                    }
                    catch (Exception e)
                    {
                        _IsSending = false;
                        Sentry.SentrySdk.CaptureException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Takes one photo through IPhotoHandler and sends it as an Images message in the same way
        /// ProcessPhotos does.
        /// </summary>
        private async void OnTakePhoto()
        {
            try
            {
                var photoHandler = ServiceHelper.GetService<IPhotoHandler>();

                // The handler calls this callback with the captured image; the image's File and
                // Path are passed to the upload.
                await photoHandler.TakePhoto(this, async (image) =>
                {
                    using (new BusyHelper(this, ResourceStrings.Downloading))
                    {
                        try
                        {
                            _IsSending = true;

                            var content = _MessageGroupModel?.MessageGroupFilter.SelectMany(x => x.MessageGroups).FirstOrDefault(x => x.MessageGroupID == SelectedFilter?.SelectedID);

                            if (content != null)
                            {
                                var messageModel = new SendMessageFilesModel
                                {
                                    Message = NewText,
                                    MessageGroupFromID = _SelectedSenderMessageGroupID,
                                    MessageGroupoToID = content.MessageGroupID,
                                    Files = new List<FileStorageModel>(),
                                    MessageType = MessageType.Images,
                                    ReplyMessageID = this.ReplyMessageId
                                };

                                // A null image leaves Files empty, so nothing is sent.
                                if (image != null)
                                {
                                    var file = await new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault()).StoreImageStream(0, image.File, StoreFileType.Message, image.Path);

                                    if (file != null)
                                    {
                                        messageModel.Files.Add(file);
                                    }
                                }

                                if (messageModel.Files.Any())
                                {
                                    var answer = await ServiceHelper.GetService<IMessageService>().SendGroupMessageFiles(messageModel);

                                    if (answer?.Content > 0)
                                    {
                                        MessageListItem item = new MessageListItem
                                        {
                                            CreatedDate = DateTime.Now.ToString("dd.MM.yyyy | HH:mm"),
                                            Id = answer.Content,
                                            IsReceived = false,
                                            Message = "Фото",
                                            IsStatusReceived = false,
                                            Files = messageModel.Files.ToExtendedList(),
                                            Attachments = new AttachmentsModel
                                            {
                                                Files = new ObservableCollection<ExtendedFileStorageModel>(),
                                                Photos = new ObservableCollection<ExtendedFileStorageModel>(messageModel.Files.ToExtendedList()),
                                                Videos = new ObservableCollection<ExtendedFileStorageModel>()
                                            },
                                            MessageType = MessageType.Images,
                                            ShowPhotoCommand = new Command<ExtendedFileStorageModel>(OnShowPhoto),
                                            ShowVideoCommand = new Command<ExtendedFileStorageModel>(OnShowVideo),
                                            ScrollToMessageCommand = ScrollToMessageCommand,
                                            HasReactions = HasTemplateReactions,
                                            AllReactions = CopyTemplateReactions(answer.Content),
                                            User = AccountManager.Instance.CurrentUser.FullName,
                                            HasReply = this.ReplyMessageId != null,
                                            Reply = this.ReplyMessageId == null ? null : new MessageReply()
                                            {
                                                Id = this.ReplyMessageId.Value,
                                                Message = this.ReplyMessage,
                                                File = this.ReplyMessageFile!,
                                                UserFrom = (FilterModel as PickerMessageGroupModel)?.SelectedItem?.Avatar?.FirstOrDefault()?.PersonName ?? ""
                                            }
                                        };

                                        item.Attachments.RefreshPhotos();

                                        this.Messages.Add(item);
                                        this.OnCancelReplying();
                                        this.OnItemsRefreshed?.Invoke();
                                    }
                                }
                            }

                            _IsSending = false;
                        }
                        catch (Exception e)
                        {
                            _IsSending = false;
                            Sentry.SentrySdk.CaptureException(e);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                // Catches errors thrown while starting the capture; the callback catches its own.
                Sentry.SentrySdk.CaptureException(e);
            }
        }

        /// <summary>
        /// The picked videos are handed to ProcessVideo.
        /// </summary>
        private async Task OnSendVideo()
        {
            await FileHelper.Pick(ProcessVideo, MediaFileType.Video, true);
        }

        public async Task ProcessVideo(List<IMediaFile> videos)
        {
            if (videos?.Any() ?? false)
            {
                using (new BusyHelper(this, ResourceStrings.Downloading))
                {
                    try
                    {
                        _IsSending = true;

                        var content = _MessageGroupModel?.MessageGroupFilter.SelectMany(x => x.MessageGroups).FirstOrDefault(x => x.MessageGroupID == SelectedFilter?.SelectedID);

                        if (content != null)
                        {
                            var messageModel = new SendMessageFilesModel
                            {
                                Message = NewText,
                                MessageGroupFromID = _SelectedSenderMessageGroupID,
                                MessageGroupoToID = content.MessageGroupID,
                                Files = new List<FileStorageModel>(),
                                MessageType = MessageType.Videos,
                                ReplyMessageID = this.ReplyMessageId
                            };

                            // Only the first picked video is sent; any others are ignored.
                            var video = videos.First();

                            // Every link in the chain may be null, which gives a null limit.
                            var maxSizeMb = ServiceHelper.GetService<Base.Session.ISession>()?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.MaxVideoSizeMb;
                            using (var stream = await video.OpenReadAsync())
                            {
                                // Bytes to megabytes: 78,643,200 / 1,048,576 = 75, so with a limit
                                // of 50 the alert is shown and nothing is uploaded. When maxSizeMb
                                // is null the lifted comparison is false and no limit applies.
                                var sizeInMb = (float)stream.Length / 1048576.0f;
                                if (sizeInMb > maxSizeMb)
                                {
                                    var message = string.Format(ResourceStrings.VideoSizeIsBiggerThanMaximumMBSize, maxSizeMb);
                                    await DisplayAlert(ResourceStrings.UploadError, message, ResourceStrings.OK);
                                }
                                else
                                {
                                    var ext = video.GetExtension();
                                    var name = video.GetFileName("Video");

                                    // Stored under the picked file's name; the extension read
                                    // above is not passed to this call.
                                    FileStorageModel file = await new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault()).StoreStreamWithName(0, stream, StoreFileType.Message, name);
                                    if (file != null)
                                    {
                                        messageModel.Files.Add(file);
                                    }
                                }
                            }

                            if (messageModel.Files.Any())
                            {
                                ExchangeResult<int> answer = await ServiceHelper.GetService<IMessageService>().SendGroupMessageFiles(messageModel);

                                if (answer?.Content > 0)
                                {
                                    // The stored videos are downloaded before the item is added,
                                    // as processMessages does for videos it loads.
                                    var extendedFiles = messageModel.Files.ToExtendedList();
                                    var listOfVideos = extendedFiles;
                                    foreach (var v in listOfVideos)
                                    {
                                        await v.Download();
                                    }

                                    // Built like the photo item, but with the files under Videos
                                    // and only RefreshVideos called.
                                    MessageListItem item = new MessageListItem
                                    {
                                        CreatedDate = DateTime.Now.ToString("dd.MM.yyyy | HH:mm"),
                                        Id = answer.Content,
                                        IsReceived = false,
                                        Message = "Відео",
                                        IsStatusReceived = false,
                                        Files = extendedFiles,
                                        Attachments = new AttachmentsModel
                                        {
                                            Files = new ObservableCollection<ExtendedFileStorageModel>(),
                                            Photos = new ObservableCollection<ExtendedFileStorageModel>(),
                                            Videos = new ObservableCollection<ExtendedFileStorageModel>(extendedFiles)
                                        },
                                        MessageType = MessageType.Videos,
                                        ShowPhotoCommand = new Command<ExtendedFileStorageModel>(OnShowPhoto),
                                        ShowVideoCommand = new Command<ExtendedFileStorageModel>(OnShowVideo),
                                        ScrollToMessageCommand = ScrollToMessageCommand,
                                        HasReactions = HasTemplateReactions,
                                        AllReactions = CopyTemplateReactions(answer.Content),
                                        User = AccountManager.Instance.CurrentUser.FullName,
                                        HasReply = this.ReplyMessageId != null,
                                        Reply = this.ReplyMessageId == null ? null : new MessageReply()
                                        {
                                            Id = this.ReplyMessageId.Value,
                                            Message = this.ReplyMessage,
                                            File = this.ReplyMessageFile!,
                                            UserFrom = (FilterModel as PickerMessageGroupModel)?.SelectedItem?.Avatar?.FirstOrDefault()?.PersonName ?? ""
                                        }
                                    };

                                    item.Attachments.RefreshVideos();

                                    Messages.Add(item);
                                    this.OnCancelReplying();
                                    this.OnItemsRefreshed?.Invoke();
                                }
                            }
                        }

                        _IsSending = false;
                    }
                    catch (Exception e)
                    {
                        _IsSending = false;
                        Sentry.SentrySdk.CaptureException(e);
                    }
                } 
            }
        }

        /// <summary>
        /// Picks one file, checks its size, uploads it and sends a File message; errors are
        /// reported to Sentry. It does not set _IsSending.
        /// </summary>
        public async void OnSendFile()
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    var file = await Microsoft.Maui.Storage.FilePicker.PickAsync(new PickOptions { PickerTitle = ResourceStrings.SelectAFileToImport, FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>() { { DevicePlatform.Android, null }, { DevicePlatform.iOS, null } }) });
                    if (file != null)
                    {
                        // The 50 MB check runs only when FullPath is known; 52,428,800 bytes is
                        // exactly 50.0 and passes, one byte more shows the alert.
                        if (file.FullPath != null && new System.IO.FileInfo(file.FullPath).Length / 1048576.0 > 50.0)
                        {
                            await DisplayAlert(ResourceStrings.UploadError, ResourceStrings.FileSizeIsBiggerThan50MB, ResourceStrings.OK);
                        }
                        else
                        {
                            var content = _MessageGroupModel?.MessageGroupFilter.SelectMany(x => x.MessageGroups).FirstOrDefault(x => x.MessageGroupID == SelectedFilter?.SelectedID);

                            if (content != null)
                            {
                                var messageModel = new SendMessageFilesModel
                                {
                                    Message = NewText,
                                    MessageGroupFromID = _SelectedSenderMessageGroupID,
                                    MessageGroupoToID = content.MessageGroupID,
                                    Files = new List<FileStorageModel>(),
                                    MessageType = MessageType.File,
                                    ReplyMessageID  = this.ReplyMessageId
                                };
                                var azureHelper = new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault());

                                using (var stream = await file.OpenReadAsync())
                                {
                                    // Stored under the picked file's own name.
                                    var model = await azureHelper.StoreStreamWithName(0, stream, StoreFileType.Message, file.FileName);
                                    if (model != null)
                                    {
                                        messageModel.Files.Add(model);
                                    }
                                }

                                if (messageModel.Files.Any())
                                {
                                    var answer = await ServiceHelper.GetService<IMessageService>().SendGroupMessageFiles(messageModel);

                                    if (answer?.Content > 0)
                                    {
                                        var extendedFiles = messageModel.Files.ToExtendedList();
                                        // Messages is recreated when it is null before the item is
                                        // added.
                                        if (this.Messages == null)
                                        {
                                            this.Messages = new ObservableCollection<MessageListItem>();
                                        }

                                        // Unlike the photo and video items, this one gets a
                                        // ShowFileCommand, which opens the file's StorageURL.
                                        this.Messages.Add(new MessageListItem
                                        {
                                            CreatedDate = DateTime.Now.ToString("dd.MM.yyyy | HH:mm"),
                                            Id = answer.Content,
                                            IsReceived = false,
                                            Message = "Файл",
                                            IsStatusReceived = false,
                                            Attachments = new AttachmentsModel
                                            {
                                                Files = new ObservableCollection<ExtendedFileStorageModel>(extendedFiles),
                                                Photos = new ObservableCollection<ExtendedFileStorageModel>(),
                                                Videos = new ObservableCollection<ExtendedFileStorageModel>()
                                            },
                                            Files = extendedFiles,
                                            MessageType = MessageType.File,
                                            ShowPhotoCommand = new Command<ExtendedFileStorageModel>(OnShowPhoto),
                                            ShowVideoCommand = new Command<ExtendedFileStorageModel>(OnShowVideo),
                                            ShowFileCommand = new Command<ExtendedFileStorageModel>(OnShowFile),
                                            ScrollToMessageCommand = ScrollToMessageCommand,
                                            HasReactions = HasTemplateReactions,
                                            AllReactions = CopyTemplateReactions(answer.Content),
                                            User = AccountManager.Instance.CurrentUser.FullName,
                                            HasReply = this.ReplyMessageId != null,
                                            Reply = this.ReplyMessageId == null ? null : new MessageReply()
                                            {
                                                Id = this.ReplyMessageId.Value,
                                                Message = this.ReplyMessage,
                                                File = this.ReplyMessageFile!,
                                                UserFrom = (FilterModel as PickerMessageGroupModel)?.SelectedItem?.Avatar?.FirstOrDefault()?.PersonName ?? ""
                                            }
                                        });

                                        this.OnCancelReplying();
                                        this.OnItemsRefreshed?.Invoke();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Sentry.SentrySdk.CaptureException(e);
                }
            }
        }

        #endregion

        #region Attachments Action

        /// <summary>
        /// While the message popup is visible a tap only records the attachment for OnViewMessage
        /// or OnShareMessage; otherwise the viewer opens right away.
        /// </summary>
        private async void OnShowPhoto(ExtendedFileStorageModel model)
        {
            if (IsPopupVisible)
            {
                _SelectedFileStorageModel = model;
            }
            else
            {
                await ShowPhoto(model);
            }
        }

        /// <summary>
        /// The viewer gets every image file of every loaded image message in list order, starting
        /// at the one whose ID matches; with messages holding 2 and 3 images, tapping the first
        /// image of the second message starts at index 2.
        /// </summary>
        private async Task ShowPhoto(ExtendedFileStorageModel model)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    var images = Messages.Where(x => x.MessageType == MessageType.Images).SelectMany(x => x.Files).Select(x => x.FileStorageModel).ToList();
                    var first = images.FirstOrDefault(x => x.ID == model.FileStorageModel.ID);

                    var index = images.IndexOf(first);
                    await PopupPageNavigation.NavigateAsync(new ImageViewerPopupPage(new ImageViewerViewModel(images, index)));
                }
                catch (Exception e)
                {
                    Sentry.SentrySdk.CaptureException(e);
                }
            }
        }

        private async void OnShowVideo(ExtendedFileStorageModel model)
        {
            if (IsPopupVisible)
            {
                _SelectedFileStorageModel = model;
            }
            else
            {
                await ShowVideo(model);
            }
        }

        private async Task ShowVideo(ExtendedFileStorageModel model)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                // Finds the message whose Attachments.Video3 is this model; if that message has
                // more than three videos, the popup viewer gets all of them, otherwise only the
                // tapped file is played from LocalStorageFile.
                var message = Messages.FirstOrDefault(x => x.Attachments.Video3 == model);
                if (message != null && message.Attachments.Videos.Count > 3)
                {
                    await PopupPageNavigation.NavigateAsync(new VideoViewerPopupPage(new VideoViewerViewModel(message.Attachments.Videos)));
                }
                else
                {
                    await VideoHelper.PlayVideo(model.LocalStorageFile);
                }
            }
        }

        private async void OnShowFile(ExtendedFileStorageModel model)
        {
            if (IsPopupVisible)
            {
                _SelectedFileStorageModel = model;
            }
            else
            {
                await ShowFile(model);
            }
        }

        /// <summary>
        /// Opens the stored file by its StorageURL through RestServiceClient.
        /// </summary>
        public async Task ShowFile(ExtendedFileStorageModel model)
        {
            await RestServiceClient.OpenFileAsync(model.FileStorageModel.StorageURL);
        }

        /// <summary>
        /// Set from outside this class; while true, attachment taps are stored in
        /// _SelectedFileStorageModel instead of opening.
        /// </summary>
        public bool IsPopupVisible { get; set; }

        /// <summary>
        /// Enters edit mode with the message text in the editor; the popup is closed even when
        /// message is null.
        /// </summary>
        private void OnEditMessage(MessageListItem message)
        {
            if (message != null)
            {
                this.IsEditingMode = true;
                this.NewText = message.Message;
                this._SelectedMessage = message;
            }

            OnPopupItemSelected?.Invoke();
        }

        private void OnCancelEditing()
        {
            this.IsEditingMode = false;
            this.NewText = "";
            this._SelectedMessage = null;
        }

        /// <summary>
        /// Sets up the reply target and its preview fields; the popup is closed even when message
        /// is null.
        /// </summary>
        private void OnReplyMessage(MessageListItem message)
        {
            if (message != null)
            {
                this.IsReplyingMode = true;
                this.ReplyMessageId = message.Id;
                this.ReplyMessage = message.Message;
                // Images, Videos and File keep their type; every other type is shown as Text.
                this.ReplyContentType = message.MessageType switch
                {
                    MessageType.Images => MessageType.Images, 
                    MessageType.Videos => MessageType.Videos, 
                    MessageType.File => MessageType.File, 
                    _ => MessageType.Text
                };
                this.ReplyMessageFile = message.Files?.FirstOrDefault();
                this.HasTemplateReactions = message.HasReactions;
                // The replied message's reaction list becomes the template that
                // CopyTemplateReactions copies for each message sent after this.
                this.AllTemplateReactions = message.AllReactions;
                // Uses the message's User, or the picker's first avatar name when User is blank.
                this.ReplyMessageTo = ResourceStrings.ReplyTo + " " + (string.IsNullOrWhiteSpace(message.User) ? ((FilterModel as PickerMessageGroupModel)?.SelectedItem?.Avatar?.FirstOrDefault()?.PersonName ?? "") : message.User);
            }

            OnPopupItemSelected?.Invoke();
        }

        /// <summary>
        /// Resets the reply fields read by the send paths; the reaction template and
        /// ReplyContentType are kept.
        /// </summary>
        private void OnCancelReplying()
        {
            this.IsReplyingMode = false;
            this.ReplyMessageId = null;
            this.ReplyMessage = null;
            this.ReplyMessageTo = null;
            this.ReplyMessageFile = null;
        }

        private async void OnDeleteMessage(MessageListItem message)
        {
            // Only messages that are present in Messages can be deleted; any other argument goes
            // straight to closing the popup.
            if (message != null && this.Messages != null && this.Messages.Contains(message))
            {
                var confirmConfig = new Acr.UserDialogs.ConfirmConfig()
                {
                    Message = ResourceStrings.DeleteMessage,
                    CancelText = ResourceStrings.No,
                    OkText = ResourceStrings.Yes,
                    Title = null
                };

                var result = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(confirmConfig);
                if (result)
                {
                    using (new BusyHelper(this, ResourceStrings.Downloading))
                    {
                        try
                        {
                            var deleteMessage = new DeleteMessageModel
                            {
                                MessageID = message.Id,
                                MessageGroupFromID = this._SelectedSenderMessageGroupID
                            };
                            var answer = await ServiceHelper.GetService<IMessageService>().DeleteGroupMessage(deleteMessage);

                            // Removed locally only when the server answers true; any other answer
                            // leaves the item in the list.
                            if (answer?.Content ?? false)
                            {
                                this.Messages.Remove(message);
                                OnItemsRefreshed?.Invoke();
                            }
                        }
                        catch (Exception e)
                        {
                            Sentry.SentrySdk.CaptureException(e);
                        }
                    }
                }
            }
            OnPopupItemSelected?.Invoke();
        }

        private async void OnViewMessage(MessageListItem message)
        {
            // When no attachment was tapped first, the message's first file is used.
            // _SelectedFileStorageModel is cleared afterwards.
            if (_SelectedFileStorageModel == null) _SelectedFileStorageModel = message?.Files?.FirstOrDefault();
            // Opens the attachment according to the message type; a message with no files and no
            // recorded attachment opens nothing.
            if (message != null && _SelectedFileStorageModel != null)
            {
                if (message.MessageType == MessageType.Images)
                {
                    await ShowPhoto(_SelectedFileStorageModel);
                }

                if (message.MessageType == MessageType.Videos)
                {
                    await ShowVideo(_SelectedFileStorageModel);
                }

                if (message.MessageType == MessageType.File)
                {
                    await ShowFile(_SelectedFileStorageModel);
                }
            }
            // Cleared in every case, so a later action does not reuse an earlier tap.
            _SelectedFileStorageModel = null;
            OnPopupItemSelected?.Invoke();
        }

        /// <summary>
        /// Shares one attachment of the message inside a busy scope; errors are reported to Sentry.
        /// </summary>
        private async Task OnShareMessage(MessageListItem message)
        {

            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    // If no attachment was tapped in the popup, the message's first file is
                    // shared.
                    if (_SelectedFileStorageModel == null) _SelectedFileStorageModel = message?.Files?.FirstOrDefault();
                    if (message != null)
                    {
                        await FileHelper.ShareFile(_SelectedFileStorageModel);
                    }
                }
                catch (Exception e)
                {
                    Sentry.SentrySdk.CaptureException(e);
                }
            }

            // Cleared after sharing, whether it succeeded or not.
            _SelectedFileStorageModel = null;
            OnPopupItemSelected?.Invoke();
        }

        /// <summary>
        /// Copies the message text and shows a toast for the configured duration; the popup closes
        /// inside the busy scope.
        /// </summary>
        private async void OnCopyMessage(MessageListItem message)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                if (message != null)
                {
                    try
                    {
                        await Clipboard.SetTextAsync(message.Message);
                        UserDialogs.Instance.Toast(ResourceStrings.CopiedToClipboard,
                            TimeSpan.FromSeconds(Base.Session.Session.USERDIALOGS_TOAST_DURATION));
                    }
                    catch (Exception ex)
                    {
                        // The failure is reported with the copied text attached as extra data in
                        // the Sentry scope.
                        Sentry.SentrySdk.ConfigureScope((scope) =>
                        {
                            scope.SetExtra("text", message.Message);
                            Sentry.SentrySdk.CaptureException(ex);
                        });
                    }
                }

                // Invoked even when message is null, so the popup is always closed.
                this.OnPopupItemSelected?.Invoke();
            }
        }
        #endregion
    }
}

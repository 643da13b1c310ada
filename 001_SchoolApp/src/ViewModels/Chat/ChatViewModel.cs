/*
 * Runs one chat screen. On first appearance it loads the chat's messages through IChatService and
 * turns each server ChatMessageModel into a ChatItem with reactions, a reply preview, attachments
 * and per-item commands. It then keeps the bound Messages collection in step with sends, edits,
 * deletes and reactions. Paging rests on the lastID cursor: processMessages sets it after each
 * page, and GetModeItems and EnsureMessageIsLoaded use it to fetch older pages. Text, camera,
 * photo, video and file sends share the reply fields and the reaction template, and each
 * successful send appends a local ChatItem, clears the reply state and raises OnItemsRefreshed.
 * Init has to run before ViewIsAppearing, because every service call reads _MessageModel.ChatID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using NativeMedia;
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.MediaHandlers.Photo;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Chat;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using Command = Microsoft.Maui.Controls.Command;

namespace SchoolApp.ViewModels.Chat
{
    /// <summary>
    /// Page model behind a chat page; the view binds to its properties and commands and reacts
    /// through the OnItemsRefreshed, OnPopupItemSelected and ScrollToMessageAction callbacks.
    /// </summary>
    public class ChatViewModel : BasePageModel
    {
        /// <summary>
        /// Stamped with the local time after each full reload in refreshItems, after
        /// processMessages has rebuilt the list.
        /// </summary>
        public DateTime ItemRefreshedTime { get; set; }
        /// <summary>
        /// Besides the base handling, cancels whatever the shared VideoDownloadManager singleton is
        /// doing when the page goes away.
        /// </summary>
        public override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            VideoDownloadManager.Instance.Cancel();
        }
        #region Commands
        /// <summary>
        /// Raised after the list changes: after a full reload (posted to the main thread), a text
        /// send or edit, a media or file send, and a delete.
        /// </summary>
        public System.Action OnItemsRefreshed;
        /// <summary>
        /// Raised at the end of the context-menu handlers (edit, reply, delete, view, share, copy,
        /// info) so the host can respond once a menu action has been handled.
        /// </summary>
        public System.Action OnPopupItemSelected;
        /// <summary>
        /// These command properties use expression bodies, so every read creates a new Command
        /// instance; bindings get whichever instance they read.
        /// </summary>
        public ICommand SendMessageCommand => new Command(OnSendMessage);
        /// <summary>
        /// Async handlers are wrapped in lambdas that await them, so each Command itself stays a
        /// fire-and-forget call.
        /// </summary>
        public ICommand SendPhotoCommand => new Command(async () => await OnSendPhoto());
        public ICommand TakePhotoCommand => new Command(OnTakePhoto);
        public ICommand SendVideoCommand => new Command(async () => await OnSendVideo());
        public ICommand SendFileCommand => new Command(OnSendFile);
        /// <summary>
        /// The parameter is the tapped ChatReaction; its MessageID and ReactionID are what
        /// OnReactToMessage sends to the server.
        /// </summary>
        public ICommand ReactToMessageCommand => new Command<ChatReaction>(async (model) => await OnReactToMessage(model));
        public ICommand ShowUsersForSelectedReactionCommand => new Command<ChatReaction>(async (model) => await ShowUsersForSelectedReaction(model));
        /// <summary>
        /// Edit, reply, delete, view, share, copy and info all take the ChatItem the context menu
        /// was opened on.
        /// </summary>
        public ICommand EditMessageCommand => new Command<ChatItem>(OnEditMessage);
        public ICommand CancelEditingCommand => new Command(OnCancelEditing);
        public ICommand ReplyMessageCommand => new Command<ChatItem>(OnReplyMessage);
        public ICommand CancelReplyingCommand => new Command(OnCancelReplying);
        public ICommand DeleteMessageCommand => new Command<ChatItem>(OnDeleteMessage);
        public ICommand ViewMessageCommand => new Command<ChatItem>(OnViewMessage);
        public ICommand ShareMessageCommand => new Command<ChatItem>(async (model) => await OnShareMessage(model));
        public ICommand CopyMessageCommand => new Command<ChatItem>(OnCopyMessage);
        public ICommand InfoMessageCommand => new Command<ChatItem>(OnInfoMessage);
        #endregion

        #region Properties

        /// <summary>
        /// Invoked by ScrollToMessageCommand with the ChatItem once it is in Messages; if nothing
        /// is assigned, the scroll request does nothing.
        /// </summary>
        public Action<ChatItem> ScrollToMessageAction;

        /// <summary>
        /// Kept in chronological order with the oldest message at index 0: pages are inserted at
        /// the front, and locally sent messages are appended at the end.
        /// </summary>
        private ObservableCollection<ChatItem> _Messages;
        public ObservableCollection<ChatItem> Messages
        {
            get => _Messages;
            set
            {
                _Messages = value;
                RaisePropertyChanged(nameof(Messages));
            }
        }

        private string _ChatName;
        public string ChatName
        {
            get => _ChatName;
            set
            {
                _ChatName = value;
                RaisePropertyChanged(nameof(ChatName));
            }
        }
        /// <summary>
        /// Composer text; in editing mode it holds the text of the message being edited, and media
        /// sends pass it to the server as the caption.
        /// </summary>
        private string _NewText;
        public string NewText
        {
            get => _NewText;
            set
            {
                _NewText = value;
                RaisePropertyChanged(nameof(NewText));
            }
        }

        /// <summary>
        /// Text of the message being replied to, copied into the ChatReply of the next message
        /// sent.
        /// </summary>
        private string _ReplyMessage;
        public string ReplyMessage
        {
            get => _ReplyMessage;
            set
            {
                _ReplyMessage = value;
                RaisePropertyChanged(nameof(ReplyMessage));
            }
        }

        /// <summary>
        /// Display label built in OnReplyMessage as ResourceStrings.ReplyTo followed by the
        /// replied-to user's name.
        /// </summary>
        private string _ReplyMessageTo;
        public string ReplyMessageTo
        {
            get => _ReplyMessageTo;
            set
            {
                _ReplyMessageTo = value;
                RaisePropertyChanged(nameof(ReplyMessageTo));
            }
        }
        
        /// <summary>
        /// Name of the author of the replied-to message, or an empty string when that name is
        /// blank; it becomes ChatReply.UserFrom.
        /// </summary>
        private string _ReplyMessageToPerson;
        public string ReplyMessageToPerson
        {
            get => _ReplyMessageToPerson;
            set
            {
                _ReplyMessageToPerson = value;
                RaisePropertyChanged(nameof(ReplyMessageToPerson));
            }
        }

        /// <summary>
        /// Kind of the replied-to content: Images, Videos and Files carry over, and any other type
        /// maps to Text.
        /// </summary>
        private MessageType _ReplyContentType;
        public MessageType ReplyContentType
        {
            get => _ReplyContentType;
            set
            {
                _ReplyContentType = value;
                RaisePropertyChanged(nameof(ReplyContentType));
            }
        }

        /// <summary>
        /// First file of the replied-to message, if it has one, which the reply preview of a sent
        /// message reuses.
        /// </summary>
        private ExtendedFileStorageModel _ReplyMessageFile;
        public ExtendedFileStorageModel ReplyMessageFile
        {
            get => _ReplyMessageFile;
            set
            {
                _ReplyMessageFile = value;
                RaisePropertyChanged(nameof(ReplyMessageFile));
            }
        }

        /// <summary>
        /// Null means no reply is pending; otherwise every send model carries it as ReplyMessageID
        /// and the local item gets a ChatReply with this Id.
        /// </summary>
        private int? _ReplyMessageId;
        public int? ReplyMessageId
        {
            get => _ReplyMessageId;
            set
            {
                _ReplyMessageId = value;
                RaisePropertyChanged(nameof(ReplyMessageId));
            }
        }

        /// <summary>
        /// Copied from the replied-to message in OnReplyMessage and given to every locally added
        /// message as HasReactions; OnCancelReplying leaves it unchanged.
        /// </summary>
        private bool _HasTemplateReactions;
        public bool HasTemplateReactions
        {
            get => _HasTemplateReactions;
            set
            {
                _HasTemplateReactions = value;
                RaisePropertyChanged(nameof(HasTemplateReactions));
            }
        }

        /// <summary>
        /// Reaction set taken from the replied-to message; CopyTemplateReactions turns it into
        /// user-free copies for each locally sent message.
        /// </summary>
        private List<ChatReaction> _AllTemplateReactions;
        public List<ChatReaction> AllTemplateReactions
        {
            get => _AllTemplateReactions;
            set
            {
                _AllTemplateReactions = value;
                RaisePropertyChanged(nameof(AllTemplateReactions));
            }
        }

        /// <summary>
        /// True between OnReplyMessage and OnCancelReplying.
        /// </summary>
        private bool _IsReplyingMode;
        public bool IsReplyingMode
        {
            get => _IsReplyingMode;
            set
            {
                _IsReplyingMode = value;
                RaisePropertyChanged(nameof(IsReplyingMode));
            }
        }
        /// <summary>
        /// True between OnEditMessage and either a successful save in OnSendMessage or
        /// OnCancelEditing; it switches OnSendMessage from sending to updating.
        /// </summary>
        private bool _IsEditingMode;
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

        /// <summary>
        /// Set in Init to a third of App.ScreenHeight; for example, a height of 900 gives 300.
        /// </summary>
        private double _MaximumEditorSize;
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
        #endregion
        /// <summary>
        /// Chat description from the init data; ChatID is sent with every service call, and Users
        /// feeds the members and viewed-by popups.
        /// </summary>
        private ChatModel _MessageModel;
        public bool IsChatOwner = false;
        /// <summary>
        /// Read from the session's school person settings in Init; it falls back to false when any
        /// object in that chain is null.
        /// </summary>
        public bool AllowChatOwnersEditAllMessages;
        /// <summary>
        /// Paging cursor: the smallest server ID of the last page when that page held 20 or more
        /// messages, otherwise null, meaning there are no older messages to fetch.
        /// </summary>
        private int? lastID;
        /// <summary>
        /// Only OnSendMessage checks this flag before sending; the photo and camera paths set and
        /// clear it but never test it.
        /// </summary>
        private bool _IsSending;
        /// <summary>
        /// Message being edited; OnEditMessage sets it, and a successful update or OnCancelEditing
        /// clears it.
        /// </summary>
        private ChatItem _SelectedMessage;

        #region Methods

        /// <summary>
        /// initData must be a ChatViewModelInitData: with anything else the 'as' cast yields null
        /// and reading ChatModel throws. The empty Messages collection is created before base.Init
        /// runs.
        /// </summary>
        public override void Init(object initData)
        {
            Messages = new ObservableCollection<ChatItem>();

            base.Init(initData);

            AllowChatOwnersEditAllMessages = ServiceHelper.GetService<ISession>().School?.SchoolSettings?.PersonSettings?.AllowChatOwnersEditAllMessages ?? false;

            var chatData = initData as ChatViewModelInitData;
            _MessageModel = chatData.ChatModel;
            ChatName = _MessageModel.ChatName;
            IsChatOwner = _MessageModel.IsChatOwner;
            MaximumEditorSize = App.ScreenHeight / 3;

            // The top-menu button that opens OnShowMembers is added only when the chat lists at
            // least one user.
            if (_MessageModel?.Users?.Any()== true)
            {
                TopMenuCommands = new List<TopMenuCommand>()
                {
                    new TopMenuCommand("\uF007", new Command(OnShowMembers))
                };
            }
        }
        /// <summary>
        /// Makes the first load run once per view model; it is set only after refreshItems has
        /// finished, so later appearances don't reload the list.
        /// </summary>
        private bool _IsInitialized = false;

        /// <summary>
        /// async void override: the first load runs under a busy indicator showing the Downloading
        /// text, and the handler returns to the caller at the first await.
        /// </summary>
        public async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            if (!_IsInitialized)
            {
                using (new BusyHelper(this, ResourceStrings.Downloading))
                {
                    await refreshItems();
                }
                _IsInitialized = true;
            }
        }
        /// <summary>
        /// GetChatMessages hands the fetched list to the callback, which rebuilds Messages from
        /// scratch (refresh = true), stamps ItemRefreshedTime and then reports the newest message
        /// as read.
        /// </summary>
        private async Task refreshItems()
        {
            await ServiceHelper.GetService<IChatService>().GetChatMessages(_MessageModel.ChatID, async (messages) =>
            {
                await processMessages(messages, true);
                ItemRefreshedTime = DateTime.Now;
                changeMessageStatus();
            });
        }
        /// <summary>
        /// Each ChatItem gets this command for its reply preview: the argument is the replied-to
        /// message ID, and older pages are loaded until that message is present before the view is
        /// asked to scroll.
        /// </summary>
        public ICommand ScrollToMessageCommand => new Command<int>(async (replyId) =>
        {
            var chatItem = await EnsureMessageIsLoaded(replyId);
            if (chatItem != null)
            {
                ScrollToMessageAction?.Invoke(chatItem);
            }
        });
        /// <summary>
        /// Loads older pages until a message with replyId is in Messages. It stops early when
        /// lastID is null (no older pages) or after 30 loads, and returns null if the message never
        /// shows up. With 20-message pages, 30 loads reach about 600 older messages.
        /// </summary>
        public async Task<ChatItem> EnsureMessageIsLoaded(int replyId)
        {
            int attempts = 0;
         

            // If a load adds nothing and leaves lastID set, the loop keeps calling GetModeItems
            // until the 30-attempt limit ends it.
            while (Messages.All(m => m.Id != replyId))
            {
                if (lastID == null)
                    break;
                if (attempts >= 30)
                    break; // Limit load attempts
                await GetModeItems();
                attempts++;
            }

            return Messages.FirstOrDefault(m => m.Id == replyId);
        }

        /// <summary>
        /// Sends the tapped reaction to ChangeReaction and applies the returned list of changes to
        /// the local message. A change can add or remove the current user on any reaction of that
        /// message, so each one is applied in turn. Afterwards IsMyReaction, VisibleReactions and
        /// HasReactions are worked out again from the updated counts.
        /// </summary>
        private async Task OnReactToMessage(ChatReaction chatReaction)
        {
            if (chatReaction != null)
            {
                // Reactions identify users by their FullName string, so the current user is
                // matched against UserList by name.
                string currentUser = AccountManager.Instance.CurrentUser.FullName;

                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    var parameters = new ChatMessageChangeReactionModel()
                    {
                        MessageID = chatReaction.MessageID,
                        Reaction = chatReaction.ReactionID
                    };
                    var result = await ServiceHelper.GetService<IChatService>().ChangeReaction(parameters);

                    // With no result content, the local message is left as it was.
                    if (result?.Content != null)
                    {
                        var message = Messages.FirstOrDefault(x => x.Id == chatReaction.MessageID);
                        if (message != null)
                        {
                            var allReactions = message.AllReactions ?? new List<ChatReaction>();

                            foreach (var reaction in result.Content.ChangeReactions ?? new List<ChatMessageChangeReactionItemResultModel>())
                            {
                                // Changes whose reaction ID isn't in the message's AllReactions
                                // are skipped.
                                var reactionToUpdate = allReactions.FirstOrDefault(x => x.ReactionID == reaction.Reaction);
                                if (reactionToUpdate != null)
                                {
                                    // Count moves by exactly one either way, while the name is
                                    // added or removed only when needed, so Count and UserList are
                                    // updated separately. For example, Count 2 with a +1 change
                                    // becomes 3.
                                    if (reaction.IsIncrement)
                                    {
                                        if (!reactionToUpdate.UserList.Contains(currentUser))
                                        {
                                            reactionToUpdate.UserList.Add(currentUser);
                                        }
                                        reactionToUpdate.Count++;
                                    }
                                    else
                                    {
                                        if (reactionToUpdate.UserList.Contains(currentUser))
                                        {
                                            reactionToUpdate.UserList.Remove(currentUser);
                                        }
                                        reactionToUpdate.Count--;
                                    }
                                }
                            }

                            // Actualizăm IsMyReaction și reacțiile vizibile
                            foreach (var reaction in message.AllReactions)
                            {
                                reaction.IsMyReaction = reaction.UserList?.Contains(currentUser) ?? false;
                            }

                            // Only reactions with a count above zero are shown; a reaction
                            // dropping from 1 to 0 disappears, and HasReactions turns false when
                            // none remain.
                            message.VisibleReactions = message.AllReactions
                                .Where(r => r.Count > 0)
                                .ToList();

                            message.HasReactions = message.VisibleReactions.Any();
                        } 
                    }

                    // Called whether or not the server returned content, and before the busy
                    // indicator closes.
                    chatReaction.OnCompleted?.Invoke();
                }
            }
        }
        /// <summary>
        /// Opens an information popup titled with the Reaction label plus the reaction name,
        /// listing the users joined by commas; it does nothing when the list is empty or null.
        /// </summary>
        private async Task ShowUsersForSelectedReaction(ChatReaction chatReaction)
        {
            if (chatReaction.UserList?.Any() == true)
            {
                await PopupPageNavigation.NavigateAsync<InformationPopupPage>(new InformationPopupPage(new InformationViewModel($"{ResourceStrings.Reaction + " " + chatReaction.Name}", string.Join(", ", chatReaction.UserList), true)));
            }
        }
        /// <summary>
        /// Fetches the page older than lastID and merges it through processMessages without
        /// clearing; it does nothing once lastID is null.
        /// </summary>
        public async Task GetModeItems()
        {
            if (lastID != null)
            {
                await ServiceHelper.GetService<IChatService>().GetAdditionalChatMessages(_MessageModel.ChatID, lastID.Value, async (messages) =>
                {
                    await processMessages(messages, false);
                });
            }
        }
        /// <summary>
        /// Turns a server page into ChatItems and merges it into Messages. A full refresh (refresh
        /// = true) clears the list first and then raises OnItemsRefreshed; a paging call only adds
        /// to the front. A null page leaves everything untouched, including lastID.
        /// </summary>
        private async Task processMessages(List<ChatMessageModel> messages, bool refresh)
        {
            if (messages != null)
            {
                bool requireRefresh = false;
                // A null Messages collection is also treated as a full refresh, so the first page
                // always ends with OnItemsRefreshed.
                if (refresh || Messages == null)
                {
                    if (Messages == null)
                    {
                        Messages = new ObservableCollection<ChatItem>();
                    }
                    else
                    {
                        Messages.Clear();
                    }
                    requireRefresh = true;
                }

                string currentUser = AccountManager.Instance.CurrentUser.FullName;

                // Messages already in the list (same Id) and messages flagged IsRemoved are
                // skipped, so overlapping pages don't create duplicates. The rest are ordered
                // newest first for the insertion loop below, and loaded dates use the "MMM dd |
                // HH:mm" format.
                var messageList = messages?.Where(x => !Messages.Any(m => m.Id == x.ID) && !x.IsRemoved).OrderByDescending(x => x.CreatedDate).Select(x => new ChatItem()
                {
                    Id = x.ID,
                    Message = x.Message,
                    CreatedDate = $"{x.CreatedDate.ToString("MMM dd | HH:mm")}",
                    User = x.UserFullName,
                    IsReceived = x.IsReceived,
                    IsStatusReceived = x.MessageStatus == MessageStatus.Seen,
                    MessageType = x.MessageType,
                    HasReactions = x.Reactions?.Any() == true,
                    Files = x.Files.ToExtendedList(),
                    AllReactions = x.Reactions?.Select(reaction => new ChatReaction
                    {
                        MessageID = x.ID,
                        ReactionID = reaction.ReactionID,
                        Name = reaction.ReactionName,
                        UserList = reaction.SelectedUsers,
                        Count = reaction.SelectedUsers.Count,
                        Index = x.Reactions.IndexOf(reaction)
                    }).ToList() ?? new List<ChatReaction>(),

                    VisibleReactions = x.Reactions?
               .Where(r => r.SelectedUsers.Count > 0)
               .Select(reaction => new ChatReaction
               {
                   MessageID = x.ID,
                   ReactionID = reaction.ReactionID,
                   Name = reaction.ReactionName,
                   UserList = reaction.SelectedUsers,
                   Count = reaction.SelectedUsers.Count,
                   Index = x.Reactions.IndexOf(reaction),
                   IsMyReaction = reaction.SelectedUsers.Contains(currentUser)
               }).ToList() ?? new List<ChatReaction>(),

                    ShowPhotoCommand = new Command<ExtendedFileStorageModel>(OnShowPhoto),
                    ShowVideoCommand = new Command<ExtendedFileStorageModel>(OnShowVideo),
                    ShowFileCommand = new Command<ExtendedFileStorageModel>(OnShowFile),
                    ScrollToMessageCommand = ScrollToMessageCommand,
                    HasReply = x.ReplyMessage != null,
                    Reply = x.ReplyMessage == null
                        ? null
                        : new ChatReply() { Id = x.ReplyMessage.ID, Message = x.ReplyMessage.Message, File = x.ReplyMessage.File?.ToExtended(), UserFrom = x.ReplyMessage.UserFrom }
                }).ToList() ?? new();

                // Images messages put their files into Attachments.Photos and Videos messages into
                // Attachments.Videos; RefreshPhotos and RefreshVideos run for every message.
                foreach (var message in messageList)
                {
                    message.Attachments = new AttachmentsModel();
                    if (message.MessageType == MessageType.Images)
                    {
                        message.Attachments.Photos = new ObservableCollection<ExtendedFileStorageModel>(message.Files);
                    }
                    if (message.MessageType == MessageType.Videos)
                    {
                        message.Attachments.Videos = new ObservableCollection<ExtendedFileStorageModel>(message.Files);
                    }

                    message.Attachments.RefreshPhotos();
                    message.Attachments.RefreshVideos();
                }

                // Every video of the page is downloaded one after another before any message of
                // the page is inserted, so the list grows only after all those downloads finish.
                var videos = messageList.SelectMany(x => x.Attachments.Videos).ToList();
                foreach (var file in videos)
                {
                    await file.Download();
                }

                // Inserting the newest-first list one by one at index 0 leaves the page in
                // chronological order ahead of the current items. For example, a page of IDs 30
                // and 29 (newest first) inserts 30, then 29 before it, giving [29, 30, ...].
                foreach (var message in messageList)
                {
                    Messages.Insert(0, message);
                }

                // The count is taken from the raw page, before removed or duplicate messages were
                // filtered out. A page with IDs 101 to 120 sets lastID to 101, and a page of 19
                // ends paging.
                if (messages.Count >= 20)
                {
                    lastID = messages.Min(x => x.ID);
                }
                else
                {
                    lastID = null;
                }

                // Posted to the main thread with a 50 ms delay instead of being raised inline.
                if (requireRefresh)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(50);
                        OnItemsRefreshed?.Invoke();
                    });
                }
            }
        }
       
        /// <summary>
        /// Reports the highest loaded message ID to ChangeStatus and then refreshes the session's
        /// notification counts, but only while online and authenticated. The local lastID here
        /// hides the paging field and doesn't change it. async void, so callers can't await it or
        /// see its exceptions.
        /// </summary>
        private async void changeMessageStatus()
        {
            if (Messages?.Any() == true)
            {
                var lastID = Messages.Max(x => x.Id);
                if (SyncManager.Instance.IsOnlineAndAuthenticated)
                {
                    await ServiceHelper.GetService<IChatService>().ChangeStatus(_MessageModel.ChatID, lastID);
                    ServiceHelper.GetService<ISession>().UpdateNotificationNumbers();
                }
            }
        }

        /// <summary>
        /// Lists the chat's users in a popup, with each avatar built from the user's full name and
        /// photo URL.
        /// </summary>
        private async void OnShowMembers()
        {
            if (_MessageModel.Users?.Any() == true)
            {
                await PopupPageNavigation.NavigateAsync<ChatMembersPopupPage>(new ChatMembersPopupPage(new ChatMembersPopupModel(_MessageModel.Users.Select(x => new ChatMember() { FullName = x.FullName, Avatar = Avatar.GetAvatar(x.FullName, x.PhotoURL, x.PhotoURL) }).ToList())));
            }
        }

        /// <summary>
        /// Sends the composer text, or saves it as an edit in editing mode. It runs only for
        /// non-blank text, while no send is in progress and once the chat model is set. A loading
        /// mask covers the whole call.
        /// </summary>
        public async void OnSendMessage()
        {
            if (!string.IsNullOrWhiteSpace(NewText) && !_IsSending && _MessageModel != null)
            {
                using (UserDialogs.Instance.Loading(ResourceStrings.Sending, maskType: MaskType.Black))
                {
                    _IsSending = true;
                    if (IsEditingMode && _SelectedMessage != null)
                    {
                        var request = new UpdateChatMessageModel()
                        {
                            MessageID = _SelectedMessage.Id,
                            Message = NewText,
                            ChatID = _MessageModel.ChatID
                        };
                        var result = await ServiceHelper.GetService<IChatService>().UpdateChatMessage(request);
                        // If the update isn't confirmed, editing mode and the composer text stay
                        // as they are.
                        if (result?.Content == true)
                        {
                            _SelectedMessage.Message = NewText;
                            IsEditingMode = false;
                            _SelectedMessage = null;
                            NewText = "";
                            OnItemsRefreshed?.Invoke();
                        }
                    }
                    else
                    {
                        var request = new SendChatMessageModel
                        {
                            Message = NewText,
                            ChatID = _MessageModel.ChatID,
                            ReplyMessageID = ReplyMessageId
                        };
                        var result = await ServiceHelper.GetService<IChatService>().SendChatMessage(request);
                        // The returned content is the new message ID; zero or a missing result
                        // counts as failure and adds nothing locally.
                        if ((result?.Content ?? 0) > 0)
                        {
                            // The local copy is stamped with DatetimeHelper.GetTimeZoneNowTime in
                            // "dd.MM.yyyy | HH:mm" format and always has type Text. Its reply
                            // preview is built from the reply fields, which is why
                            // OnCancelReplying has to come after this call.
                            Messages.Add(new ChatItem
                            {
                                CreatedDate = $"{DatetimeHelper.GetTimeZoneNowTime().ToString("dd.MM.yyyy | HH:mm")}",
                                Id = result.Content,
                                IsReceived = false,
                                Message = NewText,
                                IsStatusReceived = false,
                                MessageType = MessageType.Text,
                                Attachments = new AttachmentsModel(),
                                ShowPhotoCommand = new Command<ExtendedFileStorageModel>(OnShowPhoto),
                                ShowVideoCommand = new Command<ExtendedFileStorageModel>(OnShowVideo),
                                ScrollToMessageCommand = ScrollToMessageCommand,
                                HasReactions = HasTemplateReactions,
                                AllReactions = CopyTemplateReactions(result.Content),
                                User = AccountManager.Instance.CurrentUser.FullName,
                                HasReply = ReplyMessageId != null,
                                Reply = !ReplyMessageId.HasValue ? null : new ChatReply
                                {
                                    Id = ReplyMessageId.Value,
                                    Message = ReplyMessage,
                                    File = ReplyMessageFile,
                                    UserFrom = ReplyMessageToPerson ?? ""
                                }
                            });
                            NewText = "";
                            OnCancelReplying();
                            OnItemsRefreshed?.Invoke();
                        }
                    }
                    _IsSending = false;
                }
            }
        }

        /// <summary>
        /// A sent message gets its own copy of the reaction template, with no users, so reacting to
        /// it does not change the message the template was taken from.
        /// </summary>
        private List<ChatReaction> CopyTemplateReactions(int messageID)
        {
            // Returns null when no template has been set; Index is copied so each copy keeps its
            // source position.
            return AllTemplateReactions?.Select(r => new ChatReaction
            {
                MessageID = messageID,
                ReactionID = r.ReactionID,
                Name = r.Name,
                UserList = new List<string>(),
                Count = 0,
                Index = r.Index
            }).ToList();
        }

        #region SelfMessages

        /// <summary>
        /// Opens the media picker for images with ProcessPhotos as the callback for the picked
        /// files.
        /// </summary>
        private async Task OnSendPhoto()
        {
            await FileHelper.Pick(ProcessPhotos, MediaFileType.Image, false);
        }

        /// <summary>
        /// Uploads each picked image under the current school (0 when SchoolId is null) and sends
        /// all uploaded files as one Images message, with NewText as the server-side text. Images
        /// whose upload returns null are skipped, and if none succeed nothing is sent. NewText
        /// stays in the composer afterwards.
        /// </summary>
        private async Task ProcessPhotos(List<IMediaFile> images)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    if (images?.Any() == true)
                    {
                        _IsSending = true;
                        var model = new SendChatMessageFilesModel
                        {
                            Message = NewText,
                            ChatID = _MessageModel.ChatID,
                            Files = new List<FileStorageModel>(),
                            MessageType = MessageType.Images,
                            ReplyMessageID = ReplyMessageId
                        };

                        foreach (var image in images)
                        {
                            using (var stream = await image.OpenReadAsync())
                            {
                                string extension = image.GetExtension();
                                string fileName = image.GetFileName("Img");
                                // The stored name comes from the image's own file name with "Img"
                                // passed in, plus its extension.
                                var imageFile = await new StoreAzureHelper(SchoolHelper.SchoolId ?? 0).StoreImageStream("0", stream, StoreFileType.ChatMessageAttachment, fileName, extension);

                                if (imageFile != null)
                                {
                                    model.Files.Add(imageFile);
                                }
                            }
                        }

                        if (model.Files.Any())
                        {
                            var result = await ServiceHelper.GetService<IChatService>().SendChatMessageFiles(model);
                            // As with text, a positive returned ID means the server accepted the
                            // message; the local item then shows the photos from the uploaded
                            // FileStorageModels.
                            if ((result?.Content ?? 0) > 0)
                            {
                                var messageItem = new ChatItem
                                {
                                    CreatedDate = $"{DateTime.Now.ToString("dd.MM.yyyy | HH:mm")}",
                                    Id = result.Content,
                                    IsReceived = false,
                                    Message = "Фото",
                                    IsStatusReceived = false,
                                    Files = model.Files.ToExtendedList(),
                                    Attachments = new AttachmentsModel
                                    {
                                        Files = new ObservableCollection<ExtendedFileStorageModel>(),
                                        Photos = new ObservableCollection<ExtendedFileStorageModel>(model.Files.ToExtendedList()),
                                        Videos = new ObservableCollection<ExtendedFileStorageModel>()
                                    },
                                    MessageType = MessageType.Images,
                                    ShowPhotoCommand = new Command<ExtendedFileStorageModel>(OnShowPhoto),
                                    ShowVideoCommand = new Command<ExtendedFileStorageModel>(OnShowVideo),
                                    ScrollToMessageCommand = ScrollToMessageCommand,
                                    HasReactions = HasTemplateReactions,
                                    AllReactions = CopyTemplateReactions(result.Content),
                                    User = AccountManager.Instance.CurrentUser.FullName,
                                    HasReply = ReplyMessageId != null,
                                    Reply = !ReplyMessageId.HasValue ? null : new ChatReply
                                    {
                                        Id = ReplyMessageId.Value,
                                        Message = ReplyMessage,
                                        File = ReplyMessageFile,
                                        UserFrom = ReplyMessageToPerson ?? ""
                                    }
                                   
                                };
                                // Photos is filled before RefreshPhotos runs, so the refresh sees
                                // every uploaded image.
                                messageItem.Attachments.RefreshPhotos();
                                Messages.Add(messageItem);

                                OnCancelReplying();
                                OnItemsRefreshed?.Invoke();
                            }
                        }
                        // Reached only when images were picked; after an exception the finally
                        // block clears _IsSending.
                        _IsSending = false;
                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported to Sentry; the user gets no message, and the finally
                    // block clears _IsSending.
                    Sentry.SentrySdk.CaptureException(ex);
                }
                finally
                {
                    _IsSending = false;
                }
            }
        }

        /// <summary>
        /// Takes one photo through IPhotoHandler and sends it like a single picked image. The
        /// callback runs only for a non-null image, and the upload uses the captured File stream
        /// and Path. The outer try covers the TakePhoto call, and its finally clears _IsSending
        /// once that call returns.
        /// </summary>
        private async void OnTakePhoto()
        {
            try
            {
                await ServiceHelper.GetService<IPhotoHandler>().TakePhoto(this, async (image) =>
                {
                    if (image != null)
                    {
                        _IsSending = true;
                        var model = new SendChatMessageFilesModel
                        {
                            Message = NewText,
                            ChatID = _MessageModel.ChatID,
                            Files = new List<FileStorageModel>(),
                            MessageType = MessageType.Images,
                            ReplyMessageID = ReplyMessageId
                        };

                        // A null upload result leaves model.Files empty, so the send below is
                        // skipped.
                        var imageFile = await new StoreAzureHelper(SchoolHelper.SchoolId ?? 0).StoreImageStream(0, image.File, StoreFileType.ChatMessageAttachment, image.Path);

                        if (imageFile != null)
                        {
                            model.Files.Add(imageFile);
                        }

                        if (model.Files.Any())
                        {
                            var result = await ServiceHelper.GetService<IChatService>().SendChatMessageFiles(model);
                            if ((result?.Content ?? 0) > 0)
                            {
                                var messageItem = new ChatItem
                                {
                                    CreatedDate = $"{DateTime.Now.ToString("dd.MM.yyyy | HH:mm")}",
                                    Id = result.Content,
                                    IsReceived = false,
                                    Message = "Фото",
                                    IsStatusReceived = false,
                                    Files = model.Files.ToExtendedList(),
                                    Attachments = new AttachmentsModel
                                    {
                                        Files = new ObservableCollection<ExtendedFileStorageModel>(),
                                        Photos = new ObservableCollection<ExtendedFileStorageModel>(model.Files.ToExtendedList()),
                                        Videos = new ObservableCollection<ExtendedFileStorageModel>()
                                    },
                                    MessageType = MessageType.Images,
                                    ShowPhotoCommand = new Command<ExtendedFileStorageModel>(OnShowPhoto),
                                    ShowVideoCommand = new Command<ExtendedFileStorageModel>(OnShowVideo),
                                    ScrollToMessageCommand = ScrollToMessageCommand,
                                    HasReactions = HasTemplateReactions,
                                    AllReactions = CopyTemplateReactions(result.Content),
                                    User = AccountManager.Instance.CurrentUser.FullName,
                                    HasReply = ReplyMessageId != null,
                                    Reply = !ReplyMessageId.HasValue ? null : new ChatReply
                                    {
                                        Id = ReplyMessageId.Value,
                                        Message = ReplyMessage,
                                        File = ReplyMessageFile,
                                        UserFrom = ReplyMessageToPerson ?? ""
                                    }
                                };
                                messageItem.Attachments.RefreshPhotos();
                                Messages.Add(messageItem);

                                OnCancelReplying();
                                OnItemsRefreshed?.Invoke();
                            }
                        }
                        _IsSending = false;
                    }
                });
            }
            catch (Exception ex)
            {
                Sentry.SentrySdk.CaptureException(ex);
            }
            finally
            {
                _IsSending = false;
            }
        }

        /// <summary>
        /// Opens the media picker for videos with ProcessVideo as the callback.
        /// </summary>
        private async Task OnSendVideo()
        {
            await FileHelper.Pick(ProcessVideo, MediaFileType.Video, true);
        }

        /// <summary>
        /// Sends only the first picked video. Its size is checked against the school's
        /// MaxVideoSizeMb, and it is uploaded and sent as a Videos message. After the server
        /// accepts it, the file is downloaded locally before the chat item is added.
        /// </summary>
        public async Task ProcessVideo(List<IMediaFile> videos)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    if (videos?.Any() == true)
                    {
                        var model = new SendChatMessageFilesModel
                        {
                            Message = NewText,
                            ChatID = _MessageModel.ChatID,
                            Files = new List<FileStorageModel>(),
                            MessageType = MessageType.Videos,
                            ReplyMessageID = ReplyMessageId
                        };

                        var video = videos.First();
                        var maxVideoSizeMb = ServiceHelper.GetService<ISession>()?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.MaxVideoSizeMb ?? null;
                       
                            using (var stream = await video.OpenReadAsync())
                            {
                                // Bytes are converted to megabytes; for example, 52,428,800 bytes
                                // gives 50.0.
                                float fileSizeMb = stream.Length / (1024f * 1024f); 

                                // When MaxVideoSizeMb is null, the lifted comparison with null is
                                // false, so no size limit applies. An oversized video shows an
                                // alert and returns before anything is uploaded.
                                if (fileSizeMb > (float?)maxVideoSizeMb)
                                {
                                    var message = string.Format(ResourceStrings.VideoSizeIsBiggerThanMaximumMBSize, maxVideoSizeMb);
                                    await DisplayAlert(ResourceStrings.UploadError, message, ResourceStrings.OK);
                                    return;
                                }
                                string extension = video.GetExtension();
                               string fileName = video.GetFileName("Video");
                                // Uploaded with its derived file name; a null result means nothing
                                // is sent.
                                var fileModel = await new StoreAzureHelper(SchoolHelper.SchoolId ?? 0).StoreStreamWithName(0, stream, StoreFileType.ChatMessageAttachment, fileName);

                                if (fileModel != null)
                                {
                                    model.Files.Add(fileModel);
                                }
                        }

                        if (model.Files.Any())
                        {
                            var result = await ServiceHelper.GetService<IChatService>().SendChatMessageFiles(model);
                            if ((result?.Content ?? 0) > 0)
                            {
                                // Downloaded before the item is built; the same extended list then
                                // becomes both Files and Attachments.Videos.
                                var files = model.Files.ToExtendedList();
                                foreach (var file in files)
                                {
                                    await file.Download();
                                }

                               var messageItem= new ChatItem
                                {
                                    CreatedDate = $"{DateTime.Now.ToString("dd.MM.yyyy | HH:mm")}",
                                    Id = result.Content,
                                    IsReceived = false,
                                    Message = "Відео",
                                    IsStatusReceived = false,
                                    Files = files
                                };
                                messageItem.Attachments = new AttachmentsModel
                                {
                                    Files = new ObservableCollection<ExtendedFileStorageModel>(),
                                    Photos = new ObservableCollection<ExtendedFileStorageModel>(),
                                    Videos = new ObservableCollection<ExtendedFileStorageModel>(files)
                                };
                                messageItem.MessageType= MessageType.Videos;
                                    
                                    messageItem.ShowPhotoCommand= new Command<ExtendedFileStorageModel>(OnShowPhoto);
                                    messageItem.ShowVideoCommand= new Command<ExtendedFileStorageModel>(OnShowVideo);
                                    messageItem.ScrollToMessageCommand= ScrollToMessageCommand;
                                    messageItem.HasReactions= HasTemplateReactions;
                                    messageItem.AllReactions= CopyTemplateReactions(result.Content);
                                    messageItem.User= AccountManager.Instance.CurrentUser.FullName;
                                    messageItem.HasReply= ReplyMessageId != null;
                                    messageItem.Reply= !ReplyMessageId.HasValue ? null : new ChatReply
                                    {
                                        Id = ReplyMessageId.Value,
                                        Message = ReplyMessage,
                                        File = ReplyMessageFile,
                                        UserFrom = ReplyMessageToPerson ?? ""
                                    };

                                // RefreshVideos runs after Videos is filled and before the item
                                // joins Messages.
                                messageItem.Attachments.RefreshVideos();
                                Messages.Add(messageItem);

                                OnCancelReplying();
                                OnItemsRefreshed?.Invoke();
                            }
                        }
                        }
                }
                catch (Exception ex)
                {
                    Sentry.SentrySdk.CaptureException(ex);
                }
            }
        }
   /// <summary>
   /// Lets the user pick any file and sends it as a one-file Files message. Cancelling the picker
   /// returns without doing anything. Files over 50 MB are refused with an alert, and the check
   /// applies only when the picker returns a FullPath. Errors from the inner and outer blocks are
   /// both reported to Sentry.
   /// </summary>
   public async void OnSendFile()
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    try
                    {
                        FileResult fileData = await FilePicker.PickAsync(new PickOptions()
                        {
                            FileTypes = new FilePickerFileType
                        (new Dictionary<DevicePlatform, IEnumerable<string>>
                        {
                           { DevicePlatform.Android, null },
                           { DevicePlatform.iOS, null },
                        }),
                            PickerTitle = ResourceStrings.SelectAFileToImport
                        });

                        if (fileData == null)
                        {
                            return;
                        }

                        // The length is converted to megabytes; for example, 60 MB (62,914,560
                        // bytes) exceeds 50 and shows FileSizeIsBiggerThan50MB.
                        if (fileData.FullPath != null && (new System.IO.FileInfo(fileData.FullPath).Length / (1024.0 * 1024.0)) > 50)
                        {
                            await DisplayAlert(ResourceStrings.UploadError, ResourceStrings.FileSizeIsBiggerThan50MB, ResourceStrings.OK);
                        }
                        else
                        {
                            var model = new SendChatMessageFilesModel
                            {
                                Message = NewText,
                                ChatID = _MessageModel.ChatID,
                                Files = new List<FileStorageModel>(),
                                MessageType = MessageType.Files,
                                ReplyMessageID = ReplyMessageId
                            };

                            // The picked file's stream is uploaded under its original FileName; a
                            // null result skips the send entirely.
                            var file = await new StoreAzureHelper(SchoolHelper.SchoolId ?? 0).StoreStreamWithName(0, await fileData.OpenReadAsync(), StoreFileType.ChatMessageAttachment, fileData.FileName);

                            if (file != null)
                            {
                                model.Files.Add(file);

                                var result = await ServiceHelper.GetService<IChatService>().SendChatMessageFiles(model);
                                if ((result?.Content ?? 0) > 0)
                                {
                                    var files = model.Files.ToExtendedList();
                                    Messages.Add(new ChatItem
                                    {
                                        CreatedDate = $"{DateTime.Now.ToString("dd.MM.yyyy | HH:mm")}",
                                        Id = result.Content,
                                        IsReceived = false,
                                        Message = "Файл",
                                        IsStatusReceived = false,
                                        Attachments = new AttachmentsModel
                                        {
                                            Files = new ObservableCollection<ExtendedFileStorageModel>(files),
                                            Photos = new ObservableCollection<ExtendedFileStorageModel>(),
                                            Videos = new ObservableCollection<ExtendedFileStorageModel>()
                                        },
                                        Files = files,
                                        MessageType = MessageType.Files,
                                        ShowPhotoCommand = new Command<ExtendedFileStorageModel>(OnShowPhoto),
                                        ShowVideoCommand = new Command<ExtendedFileStorageModel>(OnShowVideo),
                                        ShowFileCommand = new Command<ExtendedFileStorageModel>(OnShowFile),
                                        ScrollToMessageCommand = ScrollToMessageCommand,
                                        HasReactions = HasTemplateReactions,
                                        AllReactions = CopyTemplateReactions(result.Content),
                                        User = AccountManager.Instance.CurrentUser.FullName,
                                        HasReply = ReplyMessageId != null,
                                        Reply = !ReplyMessageId.HasValue ? null : new ChatReply
                                        {
                                            Id = ReplyMessageId.Value,
                                            Message = ReplyMessage,
                                            File = ReplyMessageFile,
                                            UserFrom = ReplyMessageToPerson ?? ""
                                        }
                                    });
                                    OnCancelReplying();
                                    OnItemsRefreshed?.Invoke();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Sentry.SentrySdk.CaptureException(ex);
                    }

                }
                catch (Exception ex)
                {
                    Sentry.SentrySdk.CaptureException(ex);
                }
            }
        }
       
        #endregion

        #region FileMessages

        /// <summary>
        /// While true, tapping an attachment only records it in _SelectedFileStorageModel instead
        /// of opening it, so a later View or Share action works on that file.
        /// </summary>
        public bool IsPopupVisible { get; set; }
        /// <summary>
        /// Cleared in the finally blocks of OnViewMessage and OnShareMessage, so a remembered file
        /// is used at most once.
        /// </summary>
        private ExtendedFileStorageModel _SelectedFileStorageModel;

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
        /// Opens the image viewer over every image of every loaded Images message, in list order,
        /// starting at the tapped image's position by FileStorageModel ID. If no image matches,
        /// IndexOf(null) gives -1, which is passed as the start index.
        /// </summary>
        private async Task ShowPhoto(ExtendedFileStorageModel model)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    var images = Messages.Where(x => x.MessageType == MessageType.Images).SelectMany(x => x.Files).Select(x => x.FileStorageModel).ToList();
                    var firstImage = images.FirstOrDefault(x => x.ID == model.FileStorageModel.ID);
                    var index = images.IndexOf(firstImage);

                    await PopupPageNavigation.NavigateAsync<ImageViewerPopupPage>(new ImageViewerPopupPage(new ImageViewerViewModel(images, index)));
                }
                catch (Exception ex)
                {
                    Sentry.SentrySdk.CaptureException(ex);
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
            /// <summary>
            /// If the tapped file is a message's Video3 and that message holds more than three
            /// videos, all of them open in VideoViewerPopupPage. Otherwise the file's
            /// LocalStorageFile is played directly. For example, tapping Video3 of a five-video
            /// message opens the popup.
            /// </summary>
            private async Task ShowVideo(ExtendedFileStorageModel model)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                var messageItem = Messages.FirstOrDefault(x => x.Attachments.Video3 == model);
                if (messageItem != null && messageItem.Attachments.Videos.Count>3)
                {
                    await PopupPageNavigation.NavigateAsync<VideoViewerPopupPage>(new VideoViewerPopupPage(new VideoViewerViewModel(messageItem.Attachments.Videos)));
                    return;
                }
                await VideoHelper.PlayVideo(model.LocalStorageFile);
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
        /// Opens the file through RestServiceClient using its StorageURL.
        /// </summary>
        public async Task ShowFile(ExtendedFileStorageModel model)
        {
            await RestServiceClient.OpenFileAsync(model.FileStorageModel.StorageURL);
        }
        #endregion

        /// <summary>
        /// Puts the message text into the composer and remembers the message, so the next
        /// OnSendMessage updates it instead of sending a new one. OnPopupItemSelected is raised
        /// even when the message is null.
        /// </summary>
        private void OnEditMessage(ChatItem message)
        {
            if (message != null)
            {
                IsEditingMode = true;
                NewText = message.Message;
                _SelectedMessage = message;
            }
            OnPopupItemSelected?.Invoke();
        }

        /// <summary>
        /// Leaves editing mode and clears the composer, so the next send creates a new message.
        /// </summary>
        private void OnCancelEditing()
        {
            IsEditingMode = false;
            NewText = "";
            _SelectedMessage = null;
        }

        /// <summary>
        /// Fills the reply fields from the chosen message and also takes its reactions as the
        /// template for messages sent from now on. ReplyMessageTo combines the ReplyTo label with
        /// the author, which is empty when the author is blank.
        /// </summary>
        private void OnReplyMessage(ChatItem message)
        {
            if (message != null)
            {
                IsReplyingMode = true;
                ReplyMessageId = message.Id;
                ReplyMessage = message.Message;
                ReplyContentType = message.MessageType switch
                {
                    MessageType.Images => MessageType.Images,
                    MessageType.Videos => MessageType.Videos,
                    MessageType.Files => MessageType.Files,
                    _ => MessageType.Text
                };
                ReplyMessageFile = message.Files?.FirstOrDefault();
                HasTemplateReactions = message.HasReactions;
                AllTemplateReactions = message.AllReactions;
                ReplyMessageToPerson = !string.IsNullOrWhiteSpace(message.User) ? message.User : "";
                ReplyMessageTo = $"{ResourceStrings.ReplyTo} {ReplyMessageToPerson}";
            }
            OnPopupItemSelected?.Invoke();
        }

        /// <summary>
        /// Called after every successful send and by CancelReplyingCommand; ReplyContentType and
        /// the reaction template stay as they are.
        /// </summary>
        private void OnCancelReplying()
        {
            IsReplyingMode = false;
            ReplyMessageId = null;
            ReplyMessage = null;
            ReplyMessageTo = null;
            ReplyMessageToPerson = null;
            ReplyMessageFile = null;
        }

        /// <summary>
        /// Deletes a message only if it is in Messages and the user confirms in the yes/no dialog.
        /// The item is removed locally only when the server returns true, and errors go to Sentry.
        /// OnPopupItemSelected is raised in every case.
        /// </summary>
        private async void OnDeleteMessage(ChatItem message)
        {
            if (message != null)
            {
                if (Messages != null)
                {
                    if (Messages.Contains(message))
                    {
                        var ConfirmConfig = new ConfirmConfig()
                        {
                            CancelText = ResourceStrings.No,
                            OkText = ResourceStrings.Yes,
                            Message = ResourceStrings.DeleteMessage,
                            Title = null
                        };
                        if (await UserDialogs.Instance.ConfirmAsync(ConfirmConfig))
                        {

                            using (new BusyHelper(this, ResourceStrings.Downloading))
                            {
                                try
                                {
                                    var request = new DeleteChatMessageModel
                                    {
                                        MessageID = message.Id,
                                        ChatID = _MessageModel.ChatID
                                    };
                                    var result = await ServiceHelper.GetService<IChatService>().DeleteChatMessage(request);
                                    if (result?.Content == true)
                                    {
                                        Messages.Remove(message);
                                        OnItemsRefreshed?.Invoke();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Sentry.SentrySdk.CaptureException(ex);
                                }
                            }
                        }
                    }
                }
            }
            OnPopupItemSelected?.Invoke();
        }

        /// <summary>
        /// Opens the file tapped while the popup was visible, or else the message's first file,
        /// using the viewer that matches the message type. Text messages, or messages without
        /// files, open nothing.
        /// </summary>
        private async void OnViewMessage(ChatItem message)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    if (_SelectedFileStorageModel == null)
                    {
                        _SelectedFileStorageModel = message?.Files?.FirstOrDefault();
                    }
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
                        if (message.MessageType == MessageType.Files)
                        {
                            await ShowFile(_SelectedFileStorageModel);
                        }
                    }
                    OnPopupItemSelected?.Invoke();
                }
                catch (Exception ex)
                {
                    Sentry.SentrySdk.CaptureException(ex);
                }
                finally
                {
                    _SelectedFileStorageModel = null;
                }
            }
        }

        /// <summary>
        /// Shares the remembered file, or else the message's first file; for a message without
        /// files, the value passed to FileHelper.ShareFile is null. OnPopupItemSelected is raised
        /// only for a non-null message.
        /// </summary>
        private async Task OnShareMessage(ChatItem message)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    if (_SelectedFileStorageModel == null)
                    {
                        _SelectedFileStorageModel = message?.Files?.FirstOrDefault();
                    }

                    if (message != null)
                    {
                        await FileHelper.ShareFile(_SelectedFileStorageModel);
                        OnPopupItemSelected?.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    Sentry.SentrySdk.CaptureException(ex);
                }
                finally
                {
                    _SelectedFileStorageModel = null;
                }
            }
        }

        /// <summary>
        /// Copies the message text to the clipboard and shows a toast for
        /// USERDIALOGS_TOAST_DURATION seconds; on failure, the text is attached to the Sentry scope
        /// as an extra along with the exception.
        /// </summary>
        private async void OnCopyMessage(ChatItem message)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                if (message != null)
                {
                    try
                    {
                        await Clipboard.SetTextAsync(message.Message);
                        UserDialogs.Instance.Toast(ResourceStrings.CopiedToClipboard, TimeSpan.FromSeconds(SchoolApp.Base.Session.Session.USERDIALOGS_TOAST_DURATION));
                    }
                    catch (Exception ex)
                    {
                        Sentry.SentrySdk.ConfigureScope(scope =>
                        {
                            scope.SetExtra("text", message.Message);

                            Sentry.SentrySdk.CaptureException(ex);
                        });
                    }
                }

                OnPopupItemSelected?.Invoke();
            }
        }

        /// <summary>
        /// Treats a chat user as having viewed the message when their LastMessageID is at least the
        /// message's Id, and lists those names alphabetically. For example, with users at 40 and
        /// 55, message 50 lists only the user at 55.
        /// </summary>
        private async void OnInfoMessage(ChatItem message)
        {
            var users = _MessageModel.Users.Where(x => x.LastMessageID >= message.Id).OrderBy(x => x.FullName).Select(x => x.FullName).ToList();

            await PopupPageNavigation.NavigateAsync<InformationPopupPage>(new InformationPopupPage(new InformationViewModel($"{ResourceStrings.Viewed}", string.Join(", ", users), true)));

            OnPopupItemSelected?.Invoke();
        }

        #region properties
        /// <summary>
        /// True while the paging cursor is set, that is, after the last page held 20 or more
        /// messages.
        /// </summary>
        public bool HasMoreMessages => lastID != null;
        #endregion



        #endregion
    }
}

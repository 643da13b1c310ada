/*
 * Shows a class message wall. It loads messages for one selected class from the class message
 * service, builds a ClassMessage display model for each server record, and keeps them newest first
 * in Messages, fetching older pages with a creation-ticks cursor. ViewIsAppearing runs once: it
 * loads the user's classes, picks the class given to OpenClass or else the first one, and calls
 * refreshItems. Later class switches go through applySelection, which caches the outgoing list in
 * _ClassMessages and restores a cached list instead of fetching again. Commands open editors and
 * popups for text, photos, videos, files, publishing, deleting and reactions, and each change is
 * copied into the local message only when the service reports success. The index field links an
 * attachment editor opened by an OnEdit handler to the Update callback that later applies the
 * editor's result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Maui.Controls;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Base.Page.Editors;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.Pupils;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Page.Editors;
using SchoolApp.ViewModels.Pupils.Popups;

namespace SchoolApp.ViewModels.Pupils
{
    public class ClassWallViewModel : BasePageModel
    {
        #region Members
        /// <summary>
        /// Cache of built message lists, keyed by class ID. applySelection fills it when leaving a
        /// class and reads it when that class is chosen again, so a revisited class is shown
        /// without a server call. An entry is overwritten each time its class is left with a
        /// non-empty list.
        /// </summary>
        private Dictionary<int, List<ClassMessage>> _ClassMessages = new Dictionary<int, List<ClassMessage>>();

        /// <summary>
        /// The message whose details are expanded. OnItemTapped keeps it as the only expanded item
        /// and collapses it before expanding another.
        /// </summary>
        private ClassMessage tappedItem;
        /// <summary>
        /// Ticks of the oldest CreatedDate in the last full page, used by GetMoreItems as the
        /// paging cursor. Null means paging has stopped, and HasMoreItems reports false.
        /// </summary>
        private long? lastTicks = null;
        /// <summary>
        /// Class requested through OpenClass. It is read only during the first ViewIsAppearing, and
        /// falls back to the first class when it is not set or is not among the user's classes.
        /// </summary>
        private int? selectClassID = null;
        /// <summary>
        /// Stops a second GetMoreItems request from starting while one is in flight. The finally
        /// block clears it even when the service call throws.
        /// </summary>
        private bool IsMoreItemsRunning;
        /// <summary>
        /// Set after the first ViewIsAppearing, so later appearances do not reload the class list
        /// or the messages.
        /// </summary>
        private bool _IsInitialized;
        /// <summary>
        /// Position in Messages of the message whose photo, video or file editor was opened. The
        /// matching Update callback reads the message back by this position when the editor applies
        /// its result.
        /// </summary>
        private int index;

        /// <summary>
        /// The current class selection. applySelection replaces it with a new instance on every
        /// change, which lets processMessages detect a switch that happened during its awaits by
        /// comparing references.
        /// </summary>
        private SelectedFilter SelectedFilter;

        /// <summary>
        /// Invoked after Messages has been refilled, extended from the cache or server, or after a
        /// message is deleted.
        /// </summary>
        public Action OnItemsRefreshed;


        /// <summary>
        /// Set in Init to one fifth of the screen width.
        /// </summary>
        public double ItemHeight { get; set; }

        #endregion Members

        #region Properties

        /// <summary>
        /// True while another page of older messages may exist, that is, while lastTicks holds a
        /// cursor.
        /// </summary>
        public bool HasMoreItems
        {
            get
            {
                return lastTicks.HasValue;
            }
        }

        private ObservableCollection<ClassMessage> _Messages;

        /// <summary>
        /// Loads replace the collection only when it is null. Otherwise they clear and refill this
        /// instance in place, so existing bindings keep working.
        /// </summary>
        public ObservableCollection<ClassMessage> Messages
        {
            get
            {
                return _Messages;
            }

            set
            {
                _Messages= value;
                RaisePropertyChanged("Messages");
            }
        }

        private bool _RequirePayment = false;
        /// <summary>
        /// Set to true by refreshItems when the server reports that payment is required. In that
        /// case the received messages are not processed.
        /// </summary>
        public bool RequirePayment
        {
            get => _RequirePayment;
            set
            {
                _RequirePayment = value;
                RaisePropertyChanged("RequirePayment");
            }
        }

        private bool _IsReactionPopupOpen;
        /// <summary>
        /// Open state of the reaction picker. LikeButtonPressed sets it to true, and SelectReaction
        /// sets it back to false.
        /// </summary>
        public bool IsReactionPopupOpen
        {
            get => _IsReactionPopupOpen;
            set
            {
                _IsReactionPopupOpen = value;
                RaisePropertyChanged("IsReactionPopupOpen");
            }
        }

        private View _ReactionPopupRelativeView;
        /// <summary>
        /// The pressed like button, used as the anchor the reaction popup is placed against.
        /// </summary>
        public View ReactionPopupRelativeView
        {
            get => _ReactionPopupRelativeView;
            set
            {
                _ReactionPopupRelativeView = value;
                RaisePropertyChanged("ReactionPopupRelativeView");
            }
        }
        private ClassMessage _ReactionPopupClassMessage;
        /// <summary>
        /// The message whose reactions the open reaction popup shows.
        /// </summary>
        public ClassMessage ReactionPopupClassMessage
        {
            get => _ReactionPopupClassMessage;
            set
            {
                _ReactionPopupClassMessage = value;
                RaisePropertyChanged("ReactionPopupClassMessage");
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Each command getter below builds a new Command instance every time it is read, each
        /// wrapping one handler from the event handler region.
        /// </summary>
        public ICommand LoadMoreCommand
        {
            get
            {
                return new Command(OnLoadMoreCommand);
            }
        }

        public ICommand ShowFileCommand
        {
            get
            {
                return new Command<ExtendedFileStorageModel>(OnShowFile);
            }
        }

        public ICommand ShowPhotoCommand
        {
            get
            {
                return new Command<ExtendedFileStorageModel>(OnShowPhoto);
            }
        }

        public ICommand ShowVideoCommand
        {
            get
            {
                return new Command<ExtendedFileStorageModel>(OnShowVideo);
            }
        }

        public ICommand EditMessageCommand
        {
            get
            {
                return new Command<ClassMessage>(OnEditMessage);
            }
        }

        public ICommand EditMessagePhotoCommand
        {
            get
            {
                return new Command<ClassMessage>(OnEditMessagePhoto);
            }
        }

        public ICommand EditMessageVideoCommand
        {
            get
            {
                return new Command<ClassMessage>(OnEditMessageVideo);
            }
        }

        public ICommand EditMessageFileCommand
        {
            get
            {
                return new Command<ClassMessage>(OnEditMessageFile);
            }
        }

        public ICommand PublishMessageCommand
        {
            get
            {
                return new Command<ClassMessage>(OnPublishMessage);
            }
        }

        public ICommand DeleteMessageCommand
        {
            get
            {
                return new Command<ClassMessage>(OnDeleteMessage);
            }
        }

        public ICommand ReactionCommand
        {
            get
            {
                return new Command<MessageReaction>(OnReaction);
            }
        }

        public ICommand ItemTappedCommand
        {
            get
            {
                return new Command<ClassMessage>(OnItemTapped);
            }
        }

        public ICommand SelectReactionCommand
        {
            // Wraps SelectReaction so that its task is awaited inside the command delegate.
            get => new Command<MessageReaction>(async messageReaction => await SelectReaction(messageReaction));
        }

        public ICommand LikeButtonPressedCommand
        {
            // Expects an array holding the ClassMessage at position 0 and the pressed View at
            // position 1. The as casts turn items of any other type into null.
            get => new Command<object[]>(async par => 
            {
                var classMessage = par[0] as ClassMessage;
                var view = par[1] as View;
                await LikeButtonPressed(classMessage, view);
            });
        }
        #endregion Commands

        #region Public

        public override void Init(object initData)
        {
            // Created before base.Init runs, so the collection already exists during base
            // initialization and before any load.
            Messages = new ObservableCollection<ClassMessage>();

            base.Init(initData);

            // Only constructed here. ViewIsAppearing fills it with the user's classes and
            // registers applySelection as its selection callback.
            FilterModel = new ItemFilterPickerModel();

            List<TopMenuCommand> commands = new List<TopMenuCommand>();
            // The add command appears only for users with the create right, while the pupils
            // command is always added. The menu therefore has one or two entries.
            if (HasRight(Right.ClassRecordCreate))
            {
                commands.Add(new TopMenuCommand("\uF067", new Command(OnAddMessage)));
            }
            commands.Add(new TopMenuCommand("\uF0C0", new Command(OnShowPupils)));
            TopMenuCommands = commands;

            // Example: a screen width of 400 gives an ItemHeight of 80.
            ItemHeight = App.ScreenWidth / 5; //used in scroll to index 
        }

        /// <summary>
        /// Runs on every appearance, but the class and message load happens only until
        /// _IsInitialized is set. The override is async void, so callers do not wait for the load.
        /// </summary>
        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            if (!_IsInitialized)
            {
                // The busy indicator covers both the class list request and the first message
                // load, and is disposed when the block exits.
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    List<ClassPupilListModel> userClasses = await ServiceHelper.GetService<IPupilService>().GetAllListByUser(false, ClassPupilGetType.Teacher);
                    // When no classes come back, SelectedFilter stays null, the picker is not
                    // filled and no messages load. The page is still marked initialized.
                    if (userClasses != null && userClasses.Any())
                    {
                        List<ItemModel> items = userClasses.Select(x => new ItemModel()
                        {
                            ItemID = x.ClassID,
                            ItemName = x.Name,
                            FilterType = FilterType.None
                        }).ToList();

                        // Example: with classes 5 and 7, OpenClass(7) selects 7, while
                        // OpenClass(9) falls back to 5, the first class in service order.
                        ItemModel selectedClass = (selectClassID.HasValue && items.Any(x => x.ItemID == selectClassID))
                            ? items.First(x => x.ItemID == selectClassID)
                            : items[0];

                        // Must be set before refreshItems, which does nothing while SelectedFilter
                        // is null. applySelection also compares against it.
                        SelectedFilter = new SchoolApp.Synchronization.SelectedFilter()
                        {
                            SelectedID = selectedClass.ItemID,
                            SelectedType = selectedClass.FilterType
                        };
                        ((ItemFilterPickerModel)FilterModel).Init(items, selectedClass, LocalizationHelper.Class, LocalizationHelper.Classes, applySelection);
                        await refreshItems();
                    }
                }

                // Set even when no classes came back, so an empty result is not requested again on
                // later appearances. An exception thrown above leaves it false.
                _IsInitialized = true;
            }
        }

        public override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            // Pending video and photo downloads are cancelled when the page is left.
            VideoDownloadManager.Instance.Cancel();
            PhotoDownloadManager.Instance.Cancel();
        }

        /// <summary>
        /// Takes effect only before the first ViewIsAppearing, because selectClassID is read only
        /// in the initialization branch.
        /// </summary>
        public void OpenClass(int classID)
        {
            selectClassID = classID;
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Loads the first page for the selected class through the service callback. A null
        /// response changes nothing. A payment-required response raises the payment and
        /// subscription flags and leaves Messages as it was. Otherwise the flags are cleared,
        /// Messages is rebuilt through processMessages with refresh set, and the messages are
        /// marked seen up to the newest one.
        /// </summary>
        private async Task refreshItems()
        {
            if (SelectedFilter != null)
            {
                int classID = SelectedFilter.SelectedID;
                await ServiceHelper.GetService<IClassMessageService>().GetClassMessages(classID, async messages =>
                {
                    if (messages != null)
                    {
                        if (messages.RequirePayment)
                        {
                            RequirePayment = true;
                            IsEmpty = false;

                            // Pupils get the pupil subscription flag, and every other user type
                            // gets the parent flag. The other flag is not cleared in this branch.
                            if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Pupil)
                            {
                                NoPupilSubscription = true;
                            }
                            else
                            {
                                NoParentSubscription = true;

                            }
                        }
                        else
                        {
                            NoPupilSubscription = false;
                            NoParentSubscription = false;
                            RequirePayment = false;
                            IsEmpty = false;
                            IsEmptyText = ResourceStrings.NoDataAvailable;
                            // processMessages is awaited first, so changeMessageStatus sees the
                            // rebuilt Messages and its newest Date.
                            await processMessages(messages, true);
                            // changeMessageStatus is async void, so refreshItems completes without
                            // waiting for the status request.
                            changeMessageStatus();
                        }
                    }

                });
            }
        }

        /// <summary>
        /// Appends the next older page. It does nothing without a selected class, without a cursor,
        /// or while another request is running. The class ID is captured before the call so that
        /// the callback can check it.
        /// </summary>
        public async Task GetMoreItems()
        {
            if (SelectedFilter != null && lastTicks.HasValue && !IsMoreItemsRunning)
            {
                try
                {
                    IsMoreItemsRunning = true;
                    int classID = SelectedFilter.SelectedID;
                    await ServiceHelper.GetService<IClassMessageService>().GetAdditionalClassMessages(classID, lastTicks.Value, async (messages) =>
                    {
                        // A page that arrives after the user switched to another class is dropped,
                        // so it is never appended to that class's list.
                        if (SelectedFilter?.SelectedID != classID)
                        {
                            return;
                        }
                        await processMessages(messages, false);
                    });
                }
                finally
                {
                    IsMoreItemsRunning = false;
                }
            }
        }

        /// <summary>
        /// Turns server records into ClassMessage models, prefetches some media, appends the models
        /// to Messages and updates the paging cursor. With refresh set, the cursor is reset and
        /// Messages is emptied first. Otherwise a page is appended. A null messageData or a null
        /// Messages list changes nothing at all.
        /// </summary>
        private async Task processMessages(ClassMessageData messageData, bool refresh)
        {
            if (messageData?.Messages != null)
            {
                // Captured so that, after the awaited downloads below, a page load can tell
                // whether the class changed in the meantime.
                var filter = SelectedFilter;
                if (refresh)
                {
                    lastTicks = null;

                    if (Messages == null)
                    {
                        Messages = new ObservableCollection<ClassMessage>();
                    }
                    else
                    {
                        Messages.Clear();
                    }
                }

                // The delete right is read once and copied into every message built below.
                var isDeleteAllowed = HasRight(Right.ClassRecordDelete);
                // Records whose ID is already in Messages are skipped, so overlapping pages do not
                // add duplicates. After a refresh the collection is empty, so nothing is skipped.
                // The rest are ordered newest first.
                var messageList = messageData.Messages.Where(x => !Messages.Any(m => m.Id == x.ID)).OrderByDescending(x => x.CreatedDate)
                    .Select(x =>
                    {
                        // The reaction chosen by the most users. OrderByDescending is stable, so
                        // on a tie the earliest reaction in server order wins.
                        var reactionMaximum = x.Reactions?.OrderByDescending(r => r.SelectedUsers.Count)
                            .FirstOrDefault();

                        // ReactionType uses that leading reaction's name, or the fixed fallback
                        // string when no user picked any reaction. The total is null instead of 0,
                        // and the grid gets one star column per reaction. Example: reactions A
                        // with 3 users and B with 1 give ReactionType A, a total of 4 and two
                        // columns. CreatedDate is display text, while Date keeps the DateTime for
                        // ordering and paging.
                        var classMessage = new ClassMessage
                        {
                            Id = x.ID,
                            Message = x.Message,
                            Header = x.Header,
                            Date = x.CreatedDate,
                            CreatedDate = x.CreatedDate.ToString("dd.MM.yyyy | HH:mm"),
                            User = x.Sender,
                            IsPublished = x.Status == ClassMessageStatus.Published,
                            IsLesson = x.IsLesson,
                            IsDeleteAllowed = isDeleteAllowed,
                            Attachments = new AttachmentsModel()
                            {
                                Files = new ObservableCollection<ExtendedFileStorageModel>(x.Files.ToExtendedList()),
                                Photos = new ObservableCollection<ExtendedFileStorageModel>(x.Photos.ToExtendedList()),
                                Videos = new ObservableCollection<ExtendedFileStorageModel>(x.Videos.ToExtendedList()),

                            },
                            Avatar = Avatar.GetAvatar(x.Sender, x.SenderPhoto?.PreviewStorageURL ?? x.SenderPhoto?.StorageURL, x.SenderPhoto?.StorageURL),
                            IsEditable = x.IsEditable,
                            HasReactions = x.Reactions?.Any()??false,
                            ReactionType = reactionMaximum != null && reactionMaximum.SelectedUsers.Count > 0 
                                ? reactionMaximum.ReactionName
                                : "\uF004",
                            Reactions = x.Reactions?
                                .Select(r => new MessageReaction
                                {
                                    MessageID = x.ID,
                                    ReactionID = r.ReactionID,
                                    Name = r.ReactionName,
                                    UserList = r.SelectedUsers,
                                    Count = r.SelectedUsers.Count,
                                    Index = x.Reactions.IndexOf(r)
                                }).ToList() ?? new List<MessageReaction>(),
                            ReationsTotalIndex = x.Reactions?.Sum(r => r.SelectedUsers.Count) > 0
                                ? x.Reactions?.Sum(r => r.SelectedUsers.Count)
                                : null,
                            ColumnDefinitions = new ColumnDefinitionCollection(x.Reactions?
                                .Select(a => new ColumnDefinition(GridLength.Star)).ToArray() 
                                ?? Array.Empty<ColumnDefinition>())
                        };
                        
                        return classMessage;
                    }).ToList() ?? new List<ClassMessage>();

                // Prefetch happens before the models are shown, and each download or check is
                // awaited in turn. The videos of the first two messages that have videos are
                // downloaded, and every other video is only checked with VerifyFile. In each
                // message, the first three photos are downloaded and the rest are checked.
                if (messageList.Any())
                {
                    var videoMessage = messageList
                        .Where(x => x.Attachments.Videos.Any()).ToList();

                    // Example: five messages with videos give a count of 2, and one such message
                    // gives 1.
                    var messageCount = videoMessage.Count < 2 ? videoMessage.Count : 2;

                    var videoToDownload = new List<ExtendedFileStorageModel>();

                    for (var i = 0; i < messageCount; i++)
                    {
                        foreach (var video in videoMessage[i].Attachments.Videos)
                        {
                            videoToDownload.Add(video);

                            await video.Download();
                        }
                    }
                    
                    // Every video not downloaded above, from all messages with videos, goes to the
                    // VerifyFile pass.
                    var otherVideos = videoMessage.SelectMany(x => x.Attachments.Videos)
                        .Where(x => !videoToDownload.Contains(x)).ToList();

                    foreach (var video in otherVideos)
                    {
                        await video.VerifyFile();
                    }

                    foreach (var message in messageList)
                    {
                        if (message.Attachments.Photos.Any())
                        {
                            // Example: a message with 5 photos has photos 1 to 3 downloaded and
                            // photos 4 and 5 verified. With 2 photos, both are downloaded and none
                            // verified.
                            var photoCount = message.Attachments.Photos.Count < 3 ? message.Attachments.Photos.Count : 3;
                            var takeImageList = message.Attachments.Photos.Take(photoCount).ToList();
                            foreach (var takeImage in takeImageList)
                            {
                                await takeImage.Download();
                            }

                            var skipImageList = message.Attachments.Photos.Skip(photoCount).ToList();
                            foreach (var skipImage in skipImageList)
                            {
                                await skipImage.VerifyFile();
                            }
                            
                        }
                    }
                }

                // For page loads only, a class switch during the awaits above is detected by the
                // changed filter instance, and the page is discarded before anything is added.
                // Refresh loads skip this check.
                if (!refresh && !ReferenceEquals(filter, SelectedFilter))
                {
                    return;
                }

                foreach (var item in messageList)
                {
                    Messages.Add(item);
                }

                // The page size is 20. A full page means older records may exist, so the cursor
                // becomes the ticks of the oldest CreatedDate received, including skipped
                // duplicates. Example: 20 records set the cursor to the oldest one's ticks, while
                // 12 records clear it and stop paging.
                if (messageData.Messages.Count >= 20) //continue to load.
                {
                    lastTicks = messageData.Messages.Min(x => x.CreatedDate).Ticks;
                }
                else //do not change ticks and stop loading.
                {
                    lastTicks = null;
                }

                OnItemsRefreshed?.Invoke();

                // Computed over the whole collection, so appending an empty page to a filled list
                // leaves IsEmpty false.
                IsEmpty = !(Messages?.Any() == true) ;
            }
        }

        /// <summary>
        /// Sends the ticks of the newest message's Date for the selected class to the service, then
        /// refreshes the session notification numbers. Nothing is sent when Messages is empty, no
        /// class is selected, or the sync manager is not online and authenticated. The method is
        /// async void, so callers do not wait for it.
        /// </summary>
        private async void changeMessageStatus()
        {
            if (Messages?.Any() == true && SelectedFilter != null)
            {
                long maxTicks = Messages.Max(x => x.Date).Ticks;
                int classID = SelectedFilter.SelectedID;
                if (SyncManager.Instance.IsOnlineAndAuthenticated)
                {
                    await ServiceHelper.GetService<IClassMessageService>().ChangeStatus(classID, maxTicks);
                    ServiceHelper.GetService<ISession>().UpdateNotificationNumbers();
                }
            }
        }

        /// <summary>
        /// Ignored when the picked item has the same type and ID as the current selection.
        /// Otherwise a non-empty current list is stored under the old class ID and the filter is
        /// switched. A cached list for the new class is shown directly, with its paging cursor
        /// rebuilt. With no cached list, the messages are fetched from the server.
        /// </summary>
        private async Task applySelection(ItemModel item)
        {
            if (SelectedFilter.SelectedType != item.FilterType || SelectedFilter.SelectedID != item.ItemID)
            {
                if (Messages?.Any() == true)
                {
                    List<ClassMessage> selectedMessageList = Messages.ToList();
                    // Details are collapsed before caching, so a restored list shows every message
                    // collapsed.
                    selectedMessageList.ForEach(x => { x.IsDetailVisible = false; });

                    if (_ClassMessages.Keys.Contains(SelectedFilter.SelectedID))
                    {
                        _ClassMessages[SelectedFilter.SelectedID] = selectedMessageList;
                    }
                    else
                    {
                        _ClassMessages.Add(SelectedFilter.SelectedID, selectedMessageList);
                    }
                }

                // A new instance instead of changing the old one, which is what lets
                // processMessages' reference check notice the switch.
                SelectedFilter = new SelectedFilter()
                {
                    SelectedID = item.ItemID,
                    SelectedType = item.FilterType
                };

                // Restoring from the cache skips refreshItems, so the payment and subscription
                // flags are cleared here instead.
                if (_ClassMessages.ContainsKey(item.ItemID))
                {
                    List<ClassMessage> messageList = _ClassMessages[item.ItemID];
                    lastTicks = null;
                    NoPupilSubscription = false;
                    NoParentSubscription = false;
                    RequirePayment = false;
                    IsEmpty = !messageList.Any();

                    if (Messages == null)
                    {
                        Messages = new ObservableCollection<ClassMessage>();
                    }
                    else
                    {
                        Messages.Clear();
                    }

                    foreach (var message in messageList)
                    {
                        Messages.Add(message);
                    }

                    // The cursor is rebuilt from the cached list. With 20 or more messages, paging
                    // resumes from the oldest Date. With fewer, paging stops. Example: a cache of
                    // 40 messages from two pages continues below the oldest of those 40.
                    if (messageList.Count >= 20) //continue to load.
                    {
                        lastTicks = messageList.Min(x => x.Date).Ticks;
                    }
                    else //do not change ticks and stop loading.
                    {
                        lastTicks = null;
                    }

                    OnItemsRefreshed?.Invoke();
                }
                else
                {
                    // The old class's messages are cleared before the fetch, so they are not shown
                    // while the new class loads.
                    lastTicks = null;
                    Messages?.Clear();
                    await refreshItems();
                }
            }
        }

        #endregion Private

        #region Event handlers

        /// <summary>
        /// Command entry point. It is async void, so the command returns before the page arrives.
        /// </summary>
        private async void OnLoadMoreCommand()
        {
            await GetMoreItems();
        }

        private async void OnShowPupils()
        {
            await PushPageModel<PupilClassViewModel, PupilClassPage>(null);
        }

        /// <summary>
        /// Collects all photos of every message that contains the tapped photo, matched by storage
        /// ID. It starts high-priority downloads for them and opens the viewer at the tapped
        /// photo's position in that list. Exceptions are reported to Sentry and not shown to the
        /// user.
        /// </summary>
        private async void OnShowPhoto(ExtendedFileStorageModel model)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    var list = Messages.Where(x => x.Attachments.Photos.Any(y =>
                        y.FileStorageModel.ID == model.FileStorageModel.ID)).SelectMany(x => x.Attachments.Photos).ToList();

                    foreach (var photoModel in list)
                    {
                        photoModel.PhotoHighPriorityDownload();
                    }

                    int selectedIndex = list.IndexOf(model);
                    PhotoViewerViewModel vm = new PhotoViewerViewModel(list, selectedIndex);
                    await PopupPageNavigation.NavigateAsync(new PhotoViewerPopupPage(vm));
                }
                catch (Exception ex)
                {
                    SentrySdk.CaptureException(ex);
                }
            }
        }

        /// <summary>
        /// When the tapped video is its message's Video3 and the message has more than three
        /// videos, a viewer with all of that message's videos opens. Otherwise the tapped video's
        /// local file plays directly. Example: tapping Video3 of a message with 5 videos opens the
        /// viewer, while with 3 videos it plays the file.
        /// </summary>
        private async void OnShowVideo(ExtendedFileStorageModel model)
        {
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                ClassMessage message = Messages.FirstOrDefault(x => x.Attachments.Video3 == model);

                if (message != null && message.Attachments.Videos.Count > 3)
                {
                    VideoViewerViewModel vm = new VideoViewerViewModel(message.Attachments.Videos);
                    await PopupPageNavigation.NavigateAsync(new VideoViewerPopupPage(vm));
                }
                else
                {
                    await VideoHelper.PlayVideo(model.LocalStorageFile);
                }
            }
        }

        /// <summary>
        /// Opens the attachment through the REST client using its storage URL.
        /// </summary>
        private async void OnShowFile(ExtendedFileStorageModel model)
        {
            await RestServiceClient.OpenFileAsync(model.FileStorageModel.StorageURL);
        }

        /// <summary>
        /// Requires a selected class. The text editor's confirm callback creates the message on the
        /// server. A positive ID inserts a local copy at the top: unpublished, editable, not a
        /// lesson, with no attachments, dated now in the app's time zone. An ID of 0 or less does
        /// nothing.
        /// </summary>
        private async void OnAddMessage()
        {
            if (SelectedFilter != null)
            {
                TextEditorViewModel vm = new TextEditorViewModel(async (text) =>
                {
                    using (new BusyHelper(this, ResourceStrings.View_Loading))
                    {
                        ClassMessageEditModel classMessageEditModel = new ClassMessageEditModel()
                        {
                            ClassID = SelectedFilter.SelectedID,
                            Message = text,
                        };
                        ExchangeResult<int> result = await ServiceHelper.GetService<IClassMessageService>().CreateMessage(classMessageEditModel);
                        // result?.Content is null only when result itself is null, and that case
                        // shows the server error.
                        if (result?.Content != null)
                        {
                            int id = result.Content;

                            if (id > 0)
                            {
                                ClassMessage message = new ClassMessage();
                                message.Id = id;
                                message.Message = text ?? "";
                                message.IsLesson = false;
                                message.IsPublished = false;
                                message.IsEditable = true;
                                message.IsDeleteAllowed = HasRight(Right.ClassRecordDelete);
                                message.Attachments = new AttachmentsModel();
                                message.Date = DatetimeHelper.GetTimeZoneNowTime();
                                DateTime date = DatetimeHelper.GetTimeZoneNowTime();
                                message.CreatedDate = date.ToString("dd.MM.yyyy | HH:mm");
                                // Without a current user, the inserted message keeps no avatar and
                                // no sender name.
                                if (AccountManager.Instance.CurrentUser != null)
                                {
                                    var userPhoto = AccountManager.Instance.CurrentUser.Photo;
                                    message.Avatar = Avatar.GetAvatar(AccountManager.Instance.CurrentUser.FullName, userPhoto?.PreviewStorageURL ?? userPhoto?.StorageURL, userPhoto?.StorageURL);
                                    message.User = AccountManager.Instance.CurrentUser.FullName;
                                }
                                // Inserting at position 0 keeps the newest-first order that
                                // processMessages builds.
                                Messages.Insert(0, message);
                                IsEmpty = false;
                            }
                        }
                        else
                        {
                            await DisplayServerError();
                            return;
                        }
                       
                    }
                }, ResourceStrings.CreatePublication, ResourceStrings.Message, ResourceStrings.InputMessage, "", true);

                await PopupPageNavigation.NavigateAsync(new TextEditorPopupPage(vm));
            }
        }

        /// <summary>
        /// Opens the text editor prefilled with the current text. The local text changes only when
        /// the service reports success, and a failure leaves the message as it was without any
        /// notice.
        /// </summary>
        private async void OnEditMessage(ClassMessage message)
        {
            TextEditorViewModel vm = new TextEditorViewModel(async (text) =>
            {
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    ClassMessageEditModel model = new ClassMessageEditModel();
                    model.ID = message.Id;
                    model.Message = text;
                    model.IsMessageChanged = true;

                    var result = await ServiceHelper.GetService<IClassMessageService>().EditMessage(model);
                    bool success = result?.Content ?? false;
                    if (success)
                    {
                        message.Message = text ?? "";
                    }
                }
            }, ResourceStrings.EditPublication, ResourceStrings.Message, ResourceStrings.InputMessage, message.Message, true);

            await PopupPageNavigation.NavigateAsync(new TextEditorPopupPage(vm));
        }

        /// <summary>
        /// Saves the message's position for UpdatePhotos and hands the editor plain storage models.
        /// UpdatePhotos is called back with the edited list.
        /// </summary>
        private async void OnEditMessagePhoto(ClassMessage message)
        {
            index = Messages.IndexOf(message);
            List<FileStorageModel> images = message.Attachments.Photos.Select(x => x.FileStorageModel).ToList();

            PhotoEditorInitData data = new PhotoEditorInitData()
            {
                ID = message.Id,
                HeaderText = ResourceStrings.Photo,
                Images = images,
                StoreFileType = StoreFileType.ClassMessage,
                ApplyAction = UpdatePhotos
            };

            await PushPageModel<PhotoEditorViewModel, PhotoEditorPage>(data);
        }

        /// <summary>
        /// Sends the complete new photo list. On success, each old photo whose storage URL is
        /// missing from the new list is deleted from storage, then the collection's contents are
        /// replaced and refreshed. On failure, the server error is shown. The message is read back
        /// at the position saved by OnEditMessagePhoto.
        /// </summary>
        private async void UpdatePhotos(List<FileStorageModel> photos)
        {
            using (new BusyHelper(this, ResourceStrings.View_Loading))
            {
                var message = Messages[index];

                ClassMessageEditModel model = new ClassMessageEditModel();
                model.ID = message.Id;
                model.Photos = photos;
                model.IsPhotoChanged = true;

                var result = await ServiceHelper.GetService<IClassMessageService>().EditMessage(model);
                bool success = result?.Content ?? false;
                if (success)
                {
                    // Example: old photos A, B and C with new photos A and C mark only B for
                    // deletion.
                    var deletedImages = message.Attachments.Photos.Where(x => !photos.Any(p => p.StorageURL == x.FileStorageModel.StorageURL)).ToList();
                    foreach (var deletedImage in deletedImages)
                    {
                        // Built with the school ID, or 0 when none is set.
                        var storeAzureHelper = new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault());
                        await storeAzureHelper.DeleteFile(deletedImage.FileStorageModel, StoreFileType.ClassMessage);
                    }

                    // An empty collection is replaced with a new instance, and a non-empty one is
                    // refilled in place.
                    if (message.Attachments.Photos.Count == 0)
                    {
                        message.Attachments.Photos = new ObservableCollection<ExtendedFileStorageModel>(photos.ToExtendedList());
                    }
                    else
                    {
                        message.Attachments.Photos.Clear();
                        foreach (var photo in photos.ToExtendedList())
                        {
                            message.Attachments.Photos.Add(photo);
                        }
                    }
                    message.Attachments.RefreshPhotos();
                }
                else
                {
                    await DisplayServerError();
                }
            }
        }

        /// <summary>
        /// Saves the message's position for UpdateVideos and passes the current video models to the
        /// editor.
        /// </summary>
        private async void OnEditMessageVideo(ClassMessage message)
        {
            index = Messages.IndexOf(message);
            List<ExtendedFileStorageModel> items = message.Attachments.Videos.ToList();

            VideoEditorInitData data = new VideoEditorInitData()
            {
                ID = message.Id,
                HeaderText = ResourceStrings.Video,
                Videos = items,
                StoreFileType = StoreFileType.ClassMessage,
                ApplyAction = UpdateVideos
            };

            await PushPageModel<VideoEditorViewModel, VideoEditorPage>(data);
        }

        /// <summary>
        /// Works like UpdatePhotos, but sends the storage models of the edited videos. After the
        /// collection is updated, it awaits a download of every video in the new list before
        /// calling RefreshVideos.
        /// </summary>
        private async void UpdateVideos(List<ExtendedFileStorageModel> videos)
        {
            using (new BusyHelper(this, ResourceStrings.View_Loading))
            {
                var message = Messages[index];

                ClassMessageEditModel model = new ClassMessageEditModel();
                model.ID = message.Id;
                model.Videos = videos.Select(x => x.FileStorageModel).ToList();
                model.IsVideoChanged = true;

                var result = await ServiceHelper.GetService<IClassMessageService>().EditMessage(model);
                bool success = result?.Content ?? false;
                if (success)
                {
                    // Videos are matched by storage URL. Each old video absent from the new list
                    // is deleted from storage.
                    var deletedVideos = message.Attachments.Videos.Where(x => !videos.Any(p => p.FileStorageModel.StorageURL == x.FileStorageModel.StorageURL)).ToList();
                    foreach (var deletedImage in deletedVideos)
                    {
                        var storeAzureHelper = new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault());
                        await storeAzureHelper.DeleteFile(deletedImage.FileStorageModel, StoreFileType.ClassMessage);
                    }

                    if (message.Attachments.Videos.Count == 0)
                    {
                        message.Attachments.Videos = new ObservableCollection<ExtendedFileStorageModel>(videos);
                    }
                    else
                    {
                        message.Attachments.Videos.Clear();
                        foreach (var item in videos)
                        {
                            message.Attachments.Videos.Add(item);
                        }
                    }
                    
                    foreach (var item in videos)
                    {
                        await item.Download();
                    }
                    message.Attachments.RefreshVideos();
                }
                else
                {
                    await DisplayServerError();
                }
            }
        }

        /// <summary>
        /// Saves the message's position for UpdateFiles and passes the current file storage models
        /// to the editor.
        /// </summary>
        private async void OnEditMessageFile(ClassMessage message)
        {
            index = Messages.IndexOf(message);
            List<FileStorageModel> items = message.Attachments.Files.Select(x => x.FileStorageModel).ToList();

            FileEditorInitData data = new FileEditorInitData()
            {
                ID = message.Id,
                HeaderText = ResourceStrings.File,
                Files = items,
                StoreFileType = StoreFileType.ClassMessage,
                ApplyAction = UpdateFiles
            };

            await PushPageModel<FileEditorViewModel, FileEditorPage>(data);
        }

        /// <summary>
        /// Works like UpdatePhotos for file attachments: deleted files are found by storage URL and
        /// removed from storage, then the collection is replaced or refilled. No refresh call
        /// follows.
        /// </summary>
        private async void UpdateFiles(List<FileStorageModel> files)
        {
            using (new BusyHelper(this, ResourceStrings.View_Loading))
            {
                var message = Messages[index];

                ClassMessageEditModel model = new ClassMessageEditModel();
                model.ID = message.Id;
                model.Files = files;
                model.IsFileChanged = true;

                var result = await ServiceHelper.GetService<IClassMessageService>().EditMessage(model);

                bool success = result?.Content ?? false;
                if (success)
                {
                    var deletedFiles = message.Attachments.Files.Where(x => !files.Any(p => p.StorageURL == x.FileStorageModel.StorageURL)).ToList();
                    foreach (var deletedImage in deletedFiles)
                    {
                        var storeAzureHelper = new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault());
                        await storeAzureHelper.DeleteFile(deletedImage.FileStorageModel, StoreFileType.ClassMessage);
                    }

                    if (message.Attachments.Files.Count == 0)
                    {
                        message.Attachments.Files = new ObservableCollection<ExtendedFileStorageModel>(files.ToExtendedList());
                    }
                    else
                    {
                        message.Attachments.Files.Clear();
                        
                        foreach (var file in files.ToExtendedList())
                        {
                            message.Attachments.Files.Add(file);
                        }
                    }
                }
                else
                {
                    await DisplayServerError();
                }
            }
        }

        /// <summary>
        /// The popup's callback receives the user's choice about sending a push notification.
        /// IsPublished becomes true only when the service reports success.
        /// </summary>
        private async void OnPublishMessage(ClassMessage message)
        {
            MessagePublishViewModel vm = new MessagePublishViewModel(async (sendPush) =>
            {
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    ClassMessagePublishModel model = new ClassMessagePublishModel()
                    {
                        ID = message.Id,
                        SendPush = sendPush
                    };

                    var result = await ServiceHelper.GetService<IClassMessageService>().PublishMessage(model);
                    bool success = result?.Content ?? false;
                    if (success)
                    {
                        message.IsPublished = true;
                    }
                }
            });
            await PopupPageNavigation.NavigateAsync(new MessagePublishPopupPage(vm));
        }

        /// <summary>
        /// Runs only after the user confirms. The message is removed locally and OnItemsRefreshed
        /// fires only on reported success. Exceptions go to Sentry.
        /// </summary>
        private async void OnDeleteMessage(ClassMessage message)
        {
            ConfirmConfig confirmConfig = new ConfirmConfig()
            {
                CancelText = ResourceStrings.No,
                OkText = ResourceStrings.Yes,
                Message = ResourceStrings.DeleteQuestion
            };

            bool result = await UserDialogs.Instance.ConfirmAsync(confirmConfig);
            if (result)
            {
                using (new BusyHelper(this, ResourceStrings.Downloading))
                {
                    try
                    {
                        ClassMessageDeleteModel model = new ClassMessageDeleteModel();
                        model.ID = message.Id;

                        var deleteResult = await ServiceHelper.GetService<IClassMessageService>().DeleteMessage(model);
                        bool success = deleteResult?.Content ?? false;
                        if (success)
                        {
                            Messages.Remove(message);
                            OnItemsRefreshed?.Invoke();
                        }
                    }
                    catch (Exception ex)
                    {
                        SentrySdk.CaptureException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles details so at most one message is expanded. Tapping the expanded message
        /// collapses it, tapping another moves the expansion, and a null message collapses
        /// everything.
        /// </summary>
        private void OnItemTapped(ClassMessage message)
        {
            if (tappedItem != null && tappedItem.IsDetailVisible)
            {
                tappedItem.IsDetailVisible = false;
            }

            if (tappedItem == message)
            {
                tappedItem = null;
                return;
            }

            if (message != null)
            {
                tappedItem = message;
                tappedItem.IsDetailVisible = true;
            }
            else
                tappedItem = null;
        }

        /// <summary>
        /// OnReaction is async void, so the popup closes without waiting for the reaction request.
        /// </summary>
        private async Task SelectReaction(MessageReaction messageReaction)
        {
            OnReaction(messageReaction);
            IsReactionPopupOpen = false;
        }

        /// <summary>
        /// Tutors, pupils, and all users when the school setting allows teacher reactions send the
        /// change to the service. Everyone else only sees who picked that reaction. Each returned
        /// change adds or removes one from the matching local count, then the leading reaction and
        /// the total are recalculated. Example: counts A 2 and B 1 with changes +B and −A give A 1
        /// and B 2, so B leads with a total of 3.
        /// </summary>
        private async void OnReaction(MessageReaction messageReaction)
        {
            if (messageReaction != null)
            {
                // Missing session, school or settings data count as not allowed.
                bool IsRecordVisible = UserGroup == UserGroupType.Tutor ||
                          UserGroup == UserGroupType.Pupil ||
                          (ServiceHelper.GetService<ISession>().School?.SchoolSettings?
                              .PersonSettings?.AllowClassMessageReactionsToTeachers ?? false);

                if (IsRecordVisible)
                {
                    using (new BusyHelper(this, ResourceStrings.View_Loading))
                    {
                        ClassMessageChangeReactionModel vm = new ClassMessageChangeReactionModel()
                        {
                            MessageID = messageReaction.MessageID,
                            Reaction = messageReaction.ReactionID
                        };

                        ExchangeResult<ClassMessageChangeReactionResultModel> result = await ServiceHelper.GetService<IClassMessageService>().ChangeReaction(vm);
                        if (result?.Content != null)
                        {
                            var item = Messages.FirstOrDefault(x => x.Id == messageReaction.MessageID);
                            if (item != null)
                            {
                                var currentReactionList = item.Reactions ?? new List<MessageReaction>();

                                foreach (var reaction in result.Content.ChangeReactions ?? new List<ClassMessageChangeReactionItemResultModel>())
                                {
                                    // Changes for reactions absent from the local list are
                                    // ignored.
                                    var selectedReaction = currentReactionList.FirstOrDefault(x => x.ReactionID == reaction.Reaction);

                                    if (selectedReaction != null)
                                    {
                                        if (reaction.IsIncrement)
                                        {
                                            selectedReaction.Count += 1;
                                        }
                                        else
                                        {
                                            selectedReaction.Count -= 1;
                                        }

                                        var reactionMaximum = currentReactionList.OrderByDescending(r => r.Count).FirstOrDefault();
                                        var totalReaction = currentReactionList.Sum(r => r.Count);

                                        item.ReactionType = reactionMaximum != null && reactionMaximum.Count > 0
                                            ? reactionMaximum.Name
                                            : "\uF004";
                                        item.ReationsTotalIndex = totalReaction > 0 ? totalReaction : null;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Shows the users' names joined by commas, and only when someone picked the
                    // reaction.
                    if (messageReaction.UserList?.Any() == true)
                    {
                        await PopupPageNavigation.NavigateAsync(new InformationPopupPage(new InformationViewModel(
                            ResourceStrings.Reaction, string.Join(", ", messageReaction.UserList), true)));
                    }
                }
            }
        }

        /// <summary>
        /// Opens the reaction popup anchored to the pressed button. A message whose Reactions list
        /// is null does nothing.
        /// </summary>
        private async Task LikeButtonPressed(ClassMessage message, View likeButton)
        {
            if (message.Reactions != null)
            {
                ReactionPopupRelativeView = likeButton;
                ReactionPopupClassMessage = message;

                IsReactionPopupOpen = true;
            }
        }
        #endregion Event handlers
    }
}

/*
 * Holds one chat message as the conversation view binds it: sender, text, type, date, status
 * flags, attachments, reactions and an optional reply. Each data property raises its change
 * through SetField, so values written after the row is shown reach the view. The four commands are
 * plain properties that raise nothing, so they must be set before the item is bound. ItemHeight
 * and ItemWidth are fixed from the screen width when the item is built.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Windows.Input;

namespace SchoolApp.Models
{
    /// <summary>
    /// Chat conversation row with attachments, reactions and an optional reply; the chat
    /// counterpart of MessageListItem.
    /// </summary>
    public class ChatItem : BaseEntityModel
    {
        private int _Id;

        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value); }
        }

        private string _User;

        public string User
        {
            get { return _User; }
            set { SetField(ref _User, value); }
        }

        private string _Message;

        public string Message
        {
            get { return _Message; }
            set { SetField(ref _Message, value); }
        }

        private MessageType _MessageType;

        public MessageType MessageType
        {
            get { return _MessageType; }
            set { SetField(ref _MessageType, value); }
        }

        /// <summary>
        /// Set by whoever builds the item. Assigning one later raises no change, so a view that is
        /// already bound keeps the old command.
        /// </summary>
        public ICommand ShowPhotoCommand { get; set; }

        public ICommand ShowVideoCommand { get; set; }

        public ICommand ShowFileCommand { get; set; }

        public ICommand ScrollToMessageCommand { get; set; }

        /// <summary>
        /// Files and Attachments are separate properties, and nothing here fills one from the
        /// other.
        /// </summary>
        private List<ExtendedFileStorageModel> _Files;

        public List<ExtendedFileStorageModel> Files
        {
            get { return _Files; }
            set { SetField(ref _Files, value); }
        }

        private string _CreatedDate;

        public string CreatedDate
        {
            get { return _CreatedDate; }
            set { SetField(ref _CreatedDate, value); }
        }

        private bool _IsReceived;

        public bool IsReceived
        {
            get { return _IsReceived; }
            set { SetField(ref _IsReceived, value); }
        }

        private bool _IsStatusReceived;

        public bool IsStatusReceived
        {
            get { return _IsStatusReceived; }
            set { SetField(ref _IsStatusReceived, value); }
        }

        private AttachmentsModel _Attachments;
        public AttachmentsModel Attachments
        {
            get { return _Attachments; }
            set { SetField(ref _Attachments, value); }
        }

        private double _ItemHeight;

        public double ItemHeight
        {
            get { return _ItemHeight; }
            set { SetField(ref _ItemHeight, value); }
        }

        private double _ItemWidth;

        public double ItemWidth
        {
            get { return _ItemWidth; }
            set { SetField(ref _ItemWidth, value); }
        }

        /// <summary>
        /// HasReactions is not derived from AllReactions or VisibleReactions. Whoever fills the
        /// lists sets it as well, or the view keeps the old flag.
        /// </summary>
        private bool _HasReactions;

        public bool HasReactions
        {
            get { return _HasReactions; }
            set { SetField(ref _HasReactions, value); }
        }

        private List<ChatReaction> _AllReactions;
        public List<ChatReaction> AllReactions
        {
            get { return _AllReactions; }
            set { SetField(ref _AllReactions, value); }
        }

        private List<ChatReaction> _VisibleReactions;

        public List<ChatReaction> VisibleReactions
        {
            get { return _VisibleReactions; }
            set { SetField(ref _VisibleReactions, value); }
        }

        /// <summary>
        /// HasReply is likewise set on its own and is not worked out from whether Reply is null.
        /// </summary>
        private bool _HasReply;

        public bool HasReply
        {
            get { return _HasReply; }
            set { SetField(ref _HasReply, value); }
        }

        private ChatReply _Reply;

        public ChatReply Reply
        {
            get { return _Reply; }
            set { SetField(ref _Reply, value); }
        }

        private bool _isHighlighted;

        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set { SetField(ref _isHighlighted, value); }
        }

        /// <summary>
        /// The sizes are read from App.ScreenWidth once, here: a screen width of 360 gives
        /// ItemHeight 60 and ItemWidth 90. A later change of screen width leaves existing items at
        /// their old size unless both properties are set again.
        /// </summary>
        public ChatItem()
        {
            ItemHeight = App.ScreenWidth / 6;
            ItemWidth = App.ScreenWidth / 4;
        }
    }
}

/*
 * Holds one row of the chat list: the chat's name, the latest message's sender, text and date, the
 * avatars, and flags for whether the message is new, received or carries a photo, video or file.
 * Every property except MessageModel raises its change through SetField, so a row already on
 * screen updates when a newer message is written into it.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    /// <summary>
    /// Row in the chat list summarising the latest message of a chat; the chat counterpart of
    /// MessageGroupListItem, with the chat's name.
    /// </summary>
    public class ChatListItem : BaseEntityModel
    {
        /// <summary>
        /// Keeps the chat model the row was built from. It raises no change, and replacing it does
        /// not refresh the shown fields, which are each set on their own.
        /// </summary>
        public ChatModel MessageModel { get; set; }

        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        private string _Date;

        public string Date
        {
            get { return _Date; }
            set { SetField(ref _Date, value); }
        }

        private string _FullName;

        public string FullName
        {
            get { return _FullName; }
            set { SetField(ref _FullName, value); }
        }

        private string _Message;

        public string Message
        {
            get { return _Message; }
            set { SetField(ref _Message, value); }
        }

        private bool _IsReceived;

        public bool IsReceived
        {
            get { return _IsReceived; }
            set { SetField(ref _IsReceived, value); }
        }

        private bool _IsNew;

        public bool IsNew
        {
            get { return _IsNew; }
            set { SetField(ref _IsNew, value); }
        }

        private List<Avatar> _Avatar;

        public List<Avatar> Avatar
        {
            get { return _Avatar; }
            set { SetField(ref _Avatar, value); }
        }

        /// <summary>
        /// The photo, video and file flags are independent, and setting one does not clear the
        /// others.
        /// </summary>
        private bool _IsPhotoMessage;

        public bool IsPhotoMessage
        {
            get { return _IsPhotoMessage; }
            set { SetField(ref _IsPhotoMessage, value); }
        }

        private bool _IsVideoMessage;

        public bool IsVideoMessage
        {
            get { return _IsVideoMessage; }
            set { SetField(ref _IsVideoMessage, value); }
        }

        private bool _IsFileMessage;

        public bool IsFileMessage
        {
            get { return _IsFileMessage; }
            set { SetField(ref _IsFileMessage, value); }
        }
    }
}

/*
 * Bindable reply preview holding the quoted message id, text, sender and an optional file. It
 * sorts that file into photo, video or other by the extension of its URL.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using System.IO;
using Microsoft.Maui.Storage;

namespace SchoolApp.Models
{
    public class MessageReply : BaseEntityModel
    {
        /// <summary>
        /// Computed on every read, with no backing field. A null File gives None; otherwise the URL
        /// extension is lowercased, so "IMG_1.JPG" gives Photo and "clip.MOV" gives Video. A
        /// missing URL or an unknown extension falls through to Files.
        /// </summary>
        public MessageType ContentType
        {
            get
            {
                if (File == null)
                    return MessageType.None;

                // The null-conditionals let a File without FileStorageModel or StorageURL yield a
                // null extension, which matches no list and ends as Files. Any query text after
                // the dot stays in the extension, so a URL ending in ".jpg?x=1" also ends as
                // Files.
                var extension = Path.GetExtension(File?.FileStorageModel?.StorageURL)?.ToLowerInvariant();

                if (extension == ".jpg" || extension == ".jpeg" || extension == ".png" || extension == ".gif" || extension == ".webp")
                    return MessageType.Photo;

                if (extension == ".mp4" || extension == ".mov" || extension == ".avi" || extension == ".mkv")
                    return MessageType.Video;

                return MessageType.Files;
            }
        }

        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value); }
        }
        private int _Id;

        public string Message
        {
            get { return _Message; }
            set { SetField(ref _Message, value); }
        }
        private string _Message;

        public ExtendedFileStorageModel File
        {
            get { return _File; }
            set { SetField(ref _File, value); }
        }
        private ExtendedFileStorageModel _File;


        public string UserFrom
        {
            get { return _UserFrom; }
            set { SetField(ref _UserFrom, value); }
        }
        private string _UserFrom;
    }
}

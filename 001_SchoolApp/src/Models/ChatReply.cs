/*
 * Holds a reply on a chat message: its ID, text, sender and an optional attached file, with
 * setters passing through SetField. ContentType is derived from the attachment on each read rather
 * than stored.
 */
using SchoolApp.Base.Controls;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models;

public class ChatReply : BaseEntityModel {
    private int _Id;
    private string _Message;
    private ExtendedFileStorageModel _File;
    private string _UserFrom;

    public int Id {
        get => _Id;
        set => this.SetField(ref _Id, value);
    }

    public string Message {
        get => _Message;
        set => this.SetField(ref _Message, value);
    }

    public ExtendedFileStorageModel File {
        get => _File;
        set => this.SetField(ref _File, value);
    }

    public string UserFrom {
        get => _UserFrom;
        set => this.SetField(ref _UserFrom, value);
    }

    /// <summary>
    /// Computed on every get from File. For example, StorageURL "photo.JPG" gives ".JPG", which
    /// lowercases to ".jpg" and yields Image. "clip.mov" yields Video, and "notes.pdf" yields File.
    /// </summary>
    public MessageType ContentType {
        get {
            if (File == null)
                return MessageType.Text;

            // The null-conditionals let a file with no storage model or URL produce a null
            // extension. That null matches neither pattern below, so such a reply is classed as
            // File, not Text.
            var extension = System.IO.Path.GetExtension(File?.FileStorageModel?.StorageURL)?.ToLowerInvariant();

            if (extension is ".jpg" or ".jpeg" or ".png" or ".gif" or ".webp")
                return MessageType.Image;

            if (extension is ".mp4" or ".mov" or ".avi" or ".mkv")
                return MessageType.Video;

            return MessageType.File;
        }
    }
}

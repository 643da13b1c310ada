/*
 * Picks the chat bubble view for each chat item from two facts: its message type (photo, video,
 * file or anything else) and whether it was received or sent. The pairing gives eight templates in
 * all.
 */
using SchoolApp.Models;
using SchoolApp.Shared.Models;
using SchoolApp.Pages.Messages.Templates;

namespace SchoolApp.Pages.Chat.Templates;

public class MessageDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate IncomingTextTemplate { get; set; }
    public DataTemplate OutgoingTextTemplate { get; set; }
    public DataTemplate IncomingPhotoTemplate { get; set; }
    public DataTemplate OutgoingPhotoTemplate { get; set; }
    public DataTemplate IncomingVideoTemplate { get; set; }
    public DataTemplate OutgoingVideoTemplate { get; set; }
    public DataTemplate IncomingFileTemplate { get; set; }
    public DataTemplate OutgoingFileTemplate { get; set; }
    
    /// <summary>
    /// Each template wraps a view type, so the selector works without markup setup. The setters let
    /// a caller swap any template after construction.
    /// </summary>
    public MessageDataTemplateSelector()
    {
        IncomingTextTemplate = new(typeof(IncomingMessageTemplate));
        OutgoingTextTemplate = new(typeof(OutgoingMessageTemplate));
        IncomingPhotoTemplate = new(typeof(IncomingPhotoTemplate));
        OutgoingPhotoTemplate = new(typeof(OutgoingPhotoTemplate));
        IncomingVideoTemplate = new(typeof(IncomingVideoTemplate));
        OutgoingVideoTemplate = new(typeof(OutgoingVideoTemplate));
        IncomingFileTemplate = new(typeof(IncomingFileTemplate));
        OutgoingFileTemplate = new(typeof(OutgoingFileTemplate));
    }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // Items must be ChatItem instances. Any other type makes the cast throw.
        var chatItem = (ChatItem)item;

        // For example, a received Video item returns IncomingVideoTemplate, while a sent one
        // returns OutgoingVideoTemplate.
        switch (chatItem.MessageType)
        {
            case MessageType.Photo:
                return chatItem.IsReceived ? IncomingPhotoTemplate : OutgoingPhotoTemplate;
            case MessageType.Video:
                return chatItem.IsReceived ? IncomingVideoTemplate : OutgoingVideoTemplate;
            case MessageType.File:
                return chatItem.IsReceived ? IncomingFileTemplate : OutgoingFileTemplate;
            // Any message type other than Photo, Video or File falls back to the text bubbles.
            default:
                return chatItem.IsReceived ? IncomingTextTemplate : OutgoingTextTemplate;
        }
    }
}

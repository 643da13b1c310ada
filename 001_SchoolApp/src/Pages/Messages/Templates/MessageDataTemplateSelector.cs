/*
 * Chooses the chat template for each message list item from two facts: its message type (image,
 * video, file, or anything else) and whether it was received or sent. The constructor fills eight
 * settable template properties, each wrapping one view type, and these can be replaced after
 * construction. MAUI calls OnSelectTemplate per item, which maps type and direction to one of
 * those properties.
 */
using SchoolApp.Models;
using Microsoft.Maui.Controls;

namespace SchoolApp.Pages.Messages.Templates
{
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

        public MessageDataTemplateSelector()
        {
            this.IncomingTextTemplate = new DataTemplate(typeof(IncomingMessageTemplate));
            this.OutgoingTextTemplate = new DataTemplate(typeof(OutgoingMessageTemplate));

            this.IncomingPhotoTemplate = new DataTemplate(typeof(IncomingPhotoTemplate));
            this.OutgoingPhotoTemplate = new DataTemplate(typeof(OutgoingPhotoTemplate));

            this.IncomingVideoTemplate = new DataTemplate(typeof(IncomingVideoTemplate));
            this.OutgoingVideoTemplate = new DataTemplate(typeof(OutgoingVideoTemplate));

            this.IncomingFileTemplate = new DataTemplate(typeof(IncomingFileTemplate));
            this.OutgoingFileTemplate = new DataTemplate(typeof(OutgoingFileTemplate));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items bound to this selector must be MessageListItem instances, or the cast throws.
            var messageListItem = (MessageListItem)item;

            switch (messageListItem.MessageType)
            {
                case Shared.Models.MessageType.Image:
                    // Each case returns the Incoming template when IsReceived is true and the
                    // Outgoing one otherwise.
                    return messageListItem.IsReceived ? IncomingPhotoTemplate : OutgoingPhotoTemplate;
                case Shared.Models.MessageType.Video:
                    return messageListItem.IsReceived ? IncomingVideoTemplate : OutgoingVideoTemplate;
                case Shared.Models.MessageType.File:
                    return messageListItem.IsReceived ? IncomingFileTemplate : OutgoingFileTemplate;
                // Text messages, and any MessageType value not matched above, fall through to the
                // text templates.
                default:
                    return messageListItem.IsReceived ? IncomingTextTemplate : OutgoingTextTemplate;
            }
        }
    }
}

/*
 * Describes a message with an Id, a validated title and body, a creation date kept as a string, a
 * status and a recipient type.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class MessageItem : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }


        private string _Title;
        [Validation(Base.ViewModels.ValidationType.NotEmpty, "Заголовок")]
        public string Title { get { return _Title; } set { SetField(ref _Title, value); } }

        private string _Message;
        [Validation(Base.ViewModels.ValidationType.NotEmpty, "Повідомлення")]
        public string Message { get { return _Message; } set { SetField(ref _Message, value); } }

        private string _CreatedDate;
        public string CreatedDate { get { return _CreatedDate; } set { SetField(ref _CreatedDate, value); } }

        /// <summary>
        /// MessageStatus and RecipientType are auto-properties, so setting them skips SetField,
        /// unlike the rest of the class.
        /// </summary>
        public MessageStatus MessageStatus { get; set; }

        public RecipientType RecipientType { get; set; }

    }
}

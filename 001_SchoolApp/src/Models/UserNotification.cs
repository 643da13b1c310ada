/*
 * Two bindable notification models: UserNotification is a selectable entry pairing a push type
 * with a display name, and NotificationMessageItem is a message with title, body and a date kept
 * as text.
 */
using System;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class UserNotification:BaseEntityModel
    {
        /// <summary>
        /// Plain auto-property: unlike the other properties it is set without SetField.
        /// </summary>
        public UserNotificationType UserNotificationType { get; set; }

        private PushNotificationType _Type;
        public PushNotificationType Type { get => _Type; set => SetField(ref _Type, value); }

        private string _Name;
        public string Name { get => _Name; set => SetField(ref _Name, value); }

        private bool _IsSelected;
        public bool IsSelected { get => _IsSelected; set => SetField(ref _IsSelected, value); }
    }

    public class NotificationMessageItem:BaseEntityModel
    {
        private int _Id;
        public int Id { get => _Id; set => SetField(ref _Id, value); }

        private string _Title;
        public string Title { get => _Title; set => SetField(ref _Title, value); }
        
        private string _Message;
        public string Message { get => _Message; set => SetField(ref _Message, value); }
        
        /// <summary>
        /// The date stays a string exactly as assigned; nothing here parses or formats it.
        /// </summary>
        private string _Date;
        public string Date { get => _Date; set => SetField(ref _Date, value); }
    }
}

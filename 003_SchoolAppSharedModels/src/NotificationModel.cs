using System;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// Notification about a pupil raised by a parent, with its approval state.
    /// </summary>
    public class NotificationModel
    {
        public int ID { get; set; }
        public bool IsApproved { get; set; }
        public string Text { get; set; }

        public DateTime Time { get; set; }

        public string ParentFullName { get; set; }
        public string PupilFullName { get; set; }

        /// <summary>
        /// For the app's count messages (Session.NOTIFICATION_NUMBER): the page the count belongs
        /// to, and the count.
        /// </summary>
        public SchoolApp.Shared.Models.App.Page.AppPageType AppPageType { get; set; }
        public int Number { get; set; }
    }
}

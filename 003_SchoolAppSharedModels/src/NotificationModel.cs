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
    }
}

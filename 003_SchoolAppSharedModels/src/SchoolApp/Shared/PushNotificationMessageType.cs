namespace SchoolApp.Shared
{
    /// <summary>
    /// Numbers are explicit and not contiguous; 8 to 10 and 12 to 14 are not assigned. Existing
    /// numbers should stay as they are, and a new member needs a number no other member already
    /// has.
    /// </summary>
    public enum PushNotificationMessageType
    {
        /// <summary>
        /// Other unknown message
        /// </summary>
        Default = 0,
        /// <summary>
        /// Information message for pupil to go to the application and select what the pupil will be doing this day (choice of lessons, poll)
        /// </summary>
        MenuPupilOverview = 1,
        /// <summary>
        /// Notification about school news
        /// </summary>
        SchoolNews = 2,
        /// <summary>
        /// User message
        /// </summary>
        UserMessage = 3,
        /// <summary>
        /// Class notification
        /// </summary>
        ClassNotification = 4,
        /// <summary>
        /// School poll
        /// </summary>
        SchoolPoll = 5,
        /// <summary>
        /// Teacher report
        /// </summary>
        PupilReport = 6,
        /// <summary>
        /// Timetable
        /// </summary>
        Timetable = 7,
        /// <summary>
        /// Chat with support message
        /// </summary>
        ChatMessage = 11,
        /// <summary>
        /// Class message
        /// </summary>
        ClassMessage = 15
    }
}

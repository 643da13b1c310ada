namespace SchoolApp.Shared.Models.App.Page
{
    /// <summary>
    /// No member is 0, so a widget type that fails to parse in WidgetJsonConverter becomes an
    /// unnamed value.
    /// </summary>
    public enum WidgetType
    {
        Buttons = 1,
        Text = 3,
        News = 6,
        ParentNotification = 9,
        LoyaltyPoints = 11,
        Payment = 12,
        Timetable = 15,
        Workshops = 16,
        Homeworks = 17,
        Events = 18,

        //Names the app uses for the same widgets (same values)
        Notification = ParentNotification,
        RedeemablePoints = LoyaltyPoints,
        WidgetTimetable = Timetable,
        WidgetWorkshops = Workshops,
        WidgetHomeworks = Homeworks,
        WidgetEvents = Events,

        /// <summary>
        /// Forum widget, checked by the app before it starts the notification hub; the next free
        /// value.
        /// </summary>
        Forum = 19
    }
}

namespace SchoolApp.Base.PushNotifications
{
    /// <summary>
    /// Akcija koja se izvodi nad notifikacijom.
    /// </summary>
    public enum PushNotificationAction
    {
        /// <summary>
        /// Notifikacija je stigla i nije otvorena.
        /// </summary>
        Received,

        /// <summary>
        /// Notifikacija je stigla i korisnik je pritisnuo na nju.
        /// </summary>
        Opened
    }
}

namespace SchoolApp.Base.Session
{
    /// <summary>
    /// The OneSignal push subscription of this device, stored by App once OneSignal gives it; the
    /// id is sent with sign-in and device registration.
    /// </summary>
    public class OneSignalSession
    {
        public string UserID { get; set; }

        public string PushToken { get; set; }
    }
}

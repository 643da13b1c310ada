namespace SchoolApp.Synchronization
{
    /// <summary>
    /// Values beyond plain Online and Offline describe server reachability separately.
    /// </summary>
    public enum AppNetworkStatus
    {
        /// <summary>
        /// Есть интернет, сервер доступен
        /// </summary>
        Online,

        /// <summary>
        /// Офлайн
        /// </summary>
        Offline,

        ServerOnline,

        ServerOffline,

        // The name the network banner uses for Online: the connection is back, so it hides.
        Connecting = Online
    }
}

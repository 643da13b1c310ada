namespace SchoolApp.Base.RestService
{
    /// <summary>
    /// Result of checking connectivity and whether the server can be reached.
    /// </summary>
    public enum ServerState
    {
        OK,
        /// <summary>
        /// Same value as OK, under the spelling LoadingViewModel uses.
        /// </summary>
        Ok = OK,
        /// <summary>
        /// Same value as OK, under the name InternetConnectionViewModel uses.
        /// </summary>
        Success = OK,
        InternetConnectionMising,
        ServerNotReachable
    }
}

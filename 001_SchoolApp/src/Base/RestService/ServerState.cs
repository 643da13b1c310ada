namespace SchoolApp.Base.RestService
{
    /// <summary>
    /// Result of checking connectivity and whether the server can be reached.
    /// </summary>
    public enum ServerState
    {
        OK,
        InternetConnectionMising,
        ServerNotReachable
    }
}

/*
 * Three states; OK is first, so a default-initialized value equals OK.
 */
namespace SchoolApp.Base.RestService
{
    public enum ServerState
    {
        OK,
        InternetConnectionMising,
        ServerNotReachable
    }
}

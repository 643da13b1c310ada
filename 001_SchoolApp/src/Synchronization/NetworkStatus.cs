/*
 * A two-value network status in which Online is 0 and Offline is 1.
 */
namespace SchoolApp.Synchronization
{
    public enum NetworkStatus
    {
        Online,

        Offline
    }
}

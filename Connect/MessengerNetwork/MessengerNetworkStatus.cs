/*
 * The states that a messenger network connection can report.
 */
namespace Connect.MessengerNetwork
{
    public enum MessengerNetworkStatus
    {
        NotInstalled,
        Uninitialized,
        Offline,
        Synchronizing,
        Online,
        Authenticated,
        Connected
    }
}

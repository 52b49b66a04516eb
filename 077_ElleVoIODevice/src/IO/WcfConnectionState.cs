/*
 * The possible states of a WCF connection, visible only inside this assembly.
 */
namespace ElleVo.IODevice.IO
{
    internal enum WcfConnectionState
    {
        Closed,
        Idle,
        Connecting,
        Connected,
        Opened
    }
}

/*
 * Names a channel's transport. Unknown is zero, so an unset value reads as Unknown.
 */
namespace ElleVo.IODevice
{
    public enum IOChannelType
    {
        Unknown,
        Serial,
        UdpClient,
        TcpClient,
        TcpServer,
        RemoteSerialPort,
        File,
        ClientWebSocket
    }
}

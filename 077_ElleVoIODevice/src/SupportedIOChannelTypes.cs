/*
 * Bit flags, one per channel kind, so that several kinds can be combined in one value.
 */
using System;

namespace ElleVo.IODevice
{
    [Flags]
    public enum SupportedIOChannelTypes
    {
        Serial = 1<<0,
        UdpClient = 1<<1,
        TcpClient = 1<<2,
        TcpServer = 1<<3,
        RemoteSerialPort = 1<<4,
        File = 1<<5,
        ClientWebSocket = 1<<6,


        /// <summary>
        /// 2 × 64 − 1 = 127, which sets every bit from Serial through ClientWebSocket.
        /// </summary>
        All = 2 * ClientWebSocket  - 1
    }
}

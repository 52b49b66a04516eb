using System;
using System.Text;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    ///     Interface for IODevices that allow a string to be sent for a device
    /// </summary>
    public interface IStringDataDevice : IUniqueName
    {
        /// <summary>
        /// Used to turn strings into bytes and bytes into strings.
        /// </summary>
        Encoding Encoding { get; set; }

        /// <summary>
        ///     Set the beginning and ending characters of an incoming string.  If Start is not empty,
        ///     then Start is used as the strings beginning delimiter.  If End is not used,
        ///     then the last character of a received string is checked to determine it is a valid string.
        /// </summary>
        void SetDelimiters(byte[] start, byte[] end);

        event EventHandler<Common.Events.EventArgs<StringData>> StringDataReceived;

        void SendString( string data );

        void SendStringData(StringData data );
    }
}

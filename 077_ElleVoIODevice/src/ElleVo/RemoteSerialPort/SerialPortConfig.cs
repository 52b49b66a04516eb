/*
 * Serial port settings sent over WCF as a data contract. The constructor fills in common defaults,
 * and IsValid checks only that a port name is present.
 */
using System.IO.Ports;
using System.Runtime.Serialization;

namespace ElleVo.RemoteSerialPort
{
    [DataContract]
    public class SerialPortConfig
    {
        public SerialPortConfig()
        {
            PortName = string.Empty;
            BaudRate = 9600;
            Parity = Parity.None;
            DataBits = 8;
            StopBits = StopBits.One;
            Handshake = Handshake.None;
        }

        /// <summary>
        /// Only the name is checked: an empty or whitespace PortName is invalid, and baud rate,
        /// data bits and the other fields are not checked. IsValid is not a DataMember, so each
        /// side computes it rather than receiving it.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(PortName);

        [DataMember]
        public string PortName
        {
            get;
            set;
        }

        [DataMember]
        public int BaudRate
        {
            get;
            set;
        }

        [DataMember]
        public int DataBits
        {
            get;
            set;
        }

        [DataMember]
        public Parity Parity
        {
            get;
            set;
        }

        [DataMember]
        public StopBits StopBits
        {
            get;
            set;
        }

        [DataMember]
        public Handshake Handshake
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Example: PortName COM3 with the default values gives "COM3:9600 8-None-One".
            // Handshake does not appear in the text.
            return $"{PortName}:{BaudRate} {DataBits}-{Parity}-{StopBits}";
        }
    }
}

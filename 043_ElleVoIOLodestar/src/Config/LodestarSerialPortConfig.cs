/*
 * Holds a serial port's line settings on top of the shared PortConfig. The copy constructor copies
 * the base part first and then the six serial fields.
 */
using ElleVo.Common.ViewModel;
using System;

namespace ElleVo.IO.Lodestar.Config
{
    internal class LodestarSerialPortConfig : PortConfig, IEquatable<LodestarSerialPortConfig>
    {
        public LodestarSerialPortConfig()
            : base()
        { }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public LodestarSerialPortConfig(LodestarSerialPortConfig other)
            : base(other)
        {
            BaudRate = other.BaudRate;
            DataBits = other.DataBits;
            Parity = other.Parity;
            StopBits = other.StopBits;
            IsPowerPassThrough = other.IsPowerPassThrough;
            Protocol = other.Protocol;
        }

        public int BaudRate { get; set; }

        public int DataBits { get; set; }

        public LodestarParity Parity { get; set; }

        public int StopBits { get; set; }

        public UartMode Protocol { get; set; }

        public bool IsPowerPassThrough { get; set; }

        /// <summary>
        /// Compares only the six serial fields; nothing held by PortConfig is compared. Two configs
        /// with different Id or Name but the same line settings are therefore equal.
        /// </summary>
        public bool Equals(LodestarSerialPortConfig other)
        {
            if (other == null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }
            return
                BaudRate == other.BaudRate &&
                DataBits == other.DataBits &&
                Parity == other.Parity &&
                StopBits == other.StopBits &&
                Protocol == other.Protocol &&
                IsPowerPassThrough == other.IsPowerPassThrough;
        }
    }
}

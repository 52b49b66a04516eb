using System;
using System.IO.Ports;

namespace ElleVo.IODevice.IO
{
    public class SerialInputPinChangedEventArgs : EventArgs
    {
        public SerialInputPinChangedEventArgs(TimeSpan systemTime, SerialPinChange serialPinChange, LineEdge lineEdge)
        {
            SystemTime = systemTime;
            SerialPinChange = serialPinChange;
            LineEdge = lineEdge;
        }

        public TimeSpan SystemTime { get; set; }

        /// <summary>
        /// Gets an Port.SerialPinChange value indicating the type of pin-change event that occurred.
        /// </summary>
        public SerialPinChange SerialPinChange { get; set; }

        /// <summary>
        /// Gets the edge of nearby line signal
        /// </summary>
        public LineEdge LineEdge { get; set; }

        public override string ToString()
        {
            // Prints the hours component only, so days are dropped. For example, 1 h 2 min 3.04 s
            // prints as "01:02.03.04".
            return string.Format("{0:hh\\:mm\\.ss\\.ff}, {1} to {2}", SystemTime, SerialPinChange, LineEdge );
        }
    }
}

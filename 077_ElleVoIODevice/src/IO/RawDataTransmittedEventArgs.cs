/*
 * Read-only record of a sent byte slice (Buffer, Offset, Count) and its system time, as built by
 * DataTransport.NotifyDataTransmitted. UtcTime converts that time on every read.
 */
using System;

namespace ElleVo.IODevice.IO
{
    public class RawDataTransmittedEventArgs : EventArgs 
    {
        public RawDataTransmittedEventArgs ( TimeSpan sysTime, byte [] buffer, int offset, int count )
        {
            SysTime = sysTime;
            Buffer = buffer;
            Offset = offset;
            Count = count;
        }

        public TimeSpan SysTime { get; private set; }

        public DateTime UtcTime
        {
            get { return Common.Time.TimeController.UtcFromSystem(SysTime); }
        }

        public byte [] Buffer { get; private set; }

        public int Offset { get; private set; }

        public int Count { get; private set; }
    }
}

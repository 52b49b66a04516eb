/*
 * Parses a PPS recovery and time-synchronization status group and turns it into a time sentence.
 * Group7 reads the message UTC from the packet's time block, the PPS count as a little-endian
 * 32-bit value at payload offset 0, and the synchronization status from payload byte 4.
 * Group7DecodeStrategy recognises the group by its ID. It then raises a TimeDataSentence stamped
 * with the receive time and carrying the message UTC.
 */
using System;
using System.Buffers.Binary;
using System.Buffers.Text;
using System.Xml.Linq;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.PosMv.Models
{
    public class Group7
    {
        internal const string TimeNotSynchronizedStatusDescription = "No synchronization indicates that the POS MV has not synchronized to GPS time. This is the case if the GPS receiver has not initialized and provided time recovery data to the POS MV.";
        internal const string TimeSynchronizingStatusDescription = "Synchronizing indicates that the POS MV is in the process of synchronizing to GPS time. This lasts on the order of 10-20 seconds as the POS MV establishes its internal clock offset and drift parameters.";
        internal const string TimeFullySynchronizedStatusDescription = "Fully synchronized indicates that the POS MV has established synchronization to GPS time with less than 10 microseconds error and is maintaining the synchronization once per second.";
        internal const string UsingOldOffsetStatusDescription = "Using old offset indicates that the POS MV is using the last good clock offset to compute GPS times. The POS MV has either not received a PPS or time recovery message or has rejected erroneous GPS time synchronization data.";
        internal static readonly int GroupId = 7;

        public Group7(Packet packet)
        {
            var data = packet.Payload; //this removes protocol, size, groupid
            this.MessageUtcTime = packet.MessageUtcTime;
            this.PPSCount = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(0));
            // The status byte is cast straight to the enum, so an unknown value gives an unnamed
            // enum value rather than an error.
            this.TimeSynchronizationStatus = (TimeSynchronizationStatus)(data[4] & 0xFF);
        }

        public DateTime MessageUtcTime {
            get; }

        public uint PPSCount { get; }

        public TimeSynchronizationStatus TimeSynchronizationStatus { get; }
        
        /// <summary>
        /// Stamped with the caller's receive time, while MessageUtc keeps the device's own clock
        /// value.
        /// </summary>
        public TimeDataSentence GetTimeDataSentence(TimeSpan systemTime) => new TimeDataSentence(systemTime)
        {
            MessageUtc = MessageUtcTime,
        };
    }

    internal class Group7DecodeStrategy : DataSentenceStrategy
    {
        public const ushort GroupCode = 7;

        private readonly IHaveConfig _parent;
        public Group7DecodeStrategy(IHaveConfig parent, ILogger logger) : base(parent.Id, "7-PPS-Recovery-And-Status", "7-PPS-Recovery-And-Status", typeof(TimeDataSentence))
        {
            _parent = parent;
        }

        public override XElement ToXElement(XName name) => new XElement(name);
        public override void FromXElement(XElement xElement){}
        
        /// <summary>
        /// The group ID is the little-endian 16-bit value at bytes 4–5. The data needs at least six
        /// bytes.
        /// </summary>
        public bool ThisIsMe(ReadOnlySpan<byte> data) => BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(4)) == GroupCode;

        public bool Decode(TimeSpan systemTime, ReadOnlySpan<byte> data)
        {
            // A payload under five bytes makes the PPS read or the status index throw, and Decode
            // is left by that exception.
            Group7 decoded = new Group7(new Packet(data));

            TimeController.SystemFromUtc(decoded.MessageUtcTime);

            NotifyNewDataSentence(decoded.GetTimeDataSentence(systemTime));
            // No observations are published here, and success is reported for every packet that
            // parsed.
            return true;        
        }       
    }
}

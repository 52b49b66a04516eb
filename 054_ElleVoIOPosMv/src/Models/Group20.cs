/*
 * Decodes an IIN solution-status payload eagerly. The constructor copies every field out of the
 * span into properties, so, unlike the ref-struct readers, the object can outlive the packet
 * buffer. The layout is fixed: a satellite count, two floats, a status word, twelve one-byte
 * channel PRNs and two cycle-slip words, 28 bytes in all. A shorter payload throws in the
 * constructor.
 */
using ElleVo.Common.Time;
using System;
using System.Buffers;
using System.Buffers.Binary;

namespace ElleVo.IO.PosMv.Models
{
    public class Group20
    {
        #region Constructors

        public Group20(Packet packet)
        {
            var payloadSpan = packet.Payload;

            MessageUtcTime = packet.MessageUtcTime;

            NumberOfSatellites = BinaryPrimitives.ReadUInt16LittleEndian(payloadSpan.Slice(0));

            APrioriPDOP        = Helpers.ReadFloatLittleEndian(payloadSpan.Slice(2));
            BaselineLength     = Helpers.ReadFloatLittleEndian(payloadSpan.Slice(6));

            // A cast to the enum does no range check, so an undefined status value is kept as its
            // number.
            IINProcessingStatus =       (IINProcessingStatus)BinaryPrimitives.ReadUInt16LittleEndian(payloadSpan.Slice(10));

            // Channel n's PRN is the byte at offset 11 + n: offset 12 for channel 1 through offset
            // 23 for channel 12.
            Channel1PRN  = payloadSpan[12];
            Channel2PRN  = payloadSpan[13];
            Channel3PRN  = payloadSpan[14];
            Channel4PRN  = payloadSpan[15];
            Channel5PRN  = payloadSpan[16];
            Channel6PRN  = payloadSpan[17];
            Channel7PRN  = payloadSpan[18];
            Channel8PRN  = payloadSpan[19];
            Channel9PRN  = payloadSpan[20];
            Channel10PRN = payloadSpan[21];
            Channel11PRN = payloadSpan[22];
            Channel12PRN = payloadSpan[23];

            // Two 16-bit flag words at offsets 24 and 26 end the payload.
            L1CycleSlipFlag =            (L1CycleSlipFlag)BinaryPrimitives.ReadUInt16LittleEndian(payloadSpan.Slice(24));
            L2CycleSlipFlag =            (L2CycleSlipFlag)BinaryPrimitives.ReadUInt16LittleEndian(payloadSpan.Slice(26));
        }

        #endregion

        #region Properties

        public DateTime         MessageUtcTime  { get; }
        
        public ushort NumberOfSatellites { get; }

        public float  APrioriPDOP        { get; }
        public float  BaselineLength     { get; }

        public IINProcessingStatus  IINProcessingStatus { get; }

        public byte Channel1PRN  { get; }
        public byte Channel2PRN  { get; }
        public byte Channel3PRN  { get; }
        public byte Channel4PRN  { get; }
        public byte Channel5PRN  { get; }
        public byte Channel6PRN  { get; }
        public byte Channel7PRN  { get; }
        public byte Channel8PRN  { get; }
        public byte Channel9PRN  { get; }
        public byte Channel10PRN { get; }
        public byte Channel11PRN { get; }
        public byte Channel12PRN { get; }

        public L1CycleSlipFlag  L1CycleSlipFlag { get; }
        public L2CycleSlipFlag  L2CycleSlipFlag { get; }

        /// <summary>
        /// Only the message time reaches the sentence; none of the decoded status fields do.
        /// </summary>
        public TimeDataSentence GetTimeDataSentence(TimeSpan systemTime)
        {
            return new TimeDataSentence(systemTime)
            {
              MessageUtc = MessageUtcTime
            };
        }

        #endregion
    }
}

/*
 * Reads a heave performance record straight from the payload span and decodes each field again on
 * every access. The layout is four 8-byte doubles at offsets 0, 8, 16 and 24, then a 32-bit status
 * word at offset 32.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using ElleVo.Common.Time;

namespace ElleVo.IO.PosMv.Models
{
    // See page 66 of "Position and Orientation Systems (PosMV)
    // Version 6.0, Technical Reference, 05/2005, Rev2.0"

    public ref struct Group113
    {
        public Group113(Packet packet)
        {
            Packet = packet;
            _data = packet.Payload;
        }

        public Packet Packet { get; }

        #region Public Interface

        public double HeaveTime1 => Helpers.ReadDoubleLittleEndian(_data.Slice(0));

        public double QualityControl1 => Helpers.ReadDoubleLittleEndian(_data.Slice(8));

        public double QualityControl2 => Helpers.ReadDoubleLittleEndian(_data.Slice(16));

        public double QualityControl3 => Helpers.ReadDoubleLittleEndian(_data.Slice(24));

        public uint Status => BinaryPrimitives.ReadUInt32LittleEndian(_data.Slice(32));


        /// <summary>
        /// Pairs the caller's system time with the packet's message UTC; no payload field goes into
        /// the sentence.
        /// </summary>
        public TimeDataSentence GetTimeDataSentence(TimeSpan systemTime)
        {
            return new TimeDataSentence(systemTime)
            {
              MessageUtc = Packet.MessageUtcTime
            };
        }

        #endregion

        #region Private Members

        private ReadOnlySpan<byte> _data;

        #endregion
    }
}

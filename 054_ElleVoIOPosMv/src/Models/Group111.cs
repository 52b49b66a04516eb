/*
 * Reads a heave record's payload in place. Each property slices the shared span at a fixed byte
 * offset and decodes it on every access, so no decoded value is kept. The constructor checks no
 * length, so a field that runs past a short payload fails only when that field is read. Public
 * members wrap the raw metre values as Length, and the status word tells which of the two heave
 * pairs holds valid data.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using ElleVo.Common.Units;

namespace ElleVo.IO.PosMv.Models
{
    // See page 64 of "Position and Orientation Systems (PosMV)
    // Version 6.0, Technical Reference, 05/2005, Rev2.0"

    public ref struct Group111
    {
        public Group111(Packet packet)
        {
            Packet = packet;
            // As a ref struct this can hold the span, so it must not outlive the buffer behind the
            // packet.
            _data = packet.Payload;
        }

        public Packet Packet { get; }

        #region Public Interface

        internal float trueHeave => Helpers.ReadFloatLittleEndian(_data.Slice(0));
        public Length TrueHeave => Length.FromMetres(trueHeave); /* metres */


        internal float trueHeaveRms => Helpers.ReadFloatLittleEndian(_data.Slice(4));
        public Length TrueHeaveRms => Length.FromMetres(trueHeaveRms); /* metres */

        // Group 111 Status
        // bit | offset | name                | mask
        //  0  | 0x0001 | True Heave Valid    | 1
        //  1  | 0x0002 | Real Time Heave Valid| 2
        //  2  | 0x0004 |                     | 4
        //  3  | 0x0008 |                     | 8
        //  4  | 0x0010 |                     | 16
        //  5  | 0x0020 |                     | 32
        //  6  | 0x0040 |  Interpolation Mode | 64
        internal uint status => BinaryPrimitives.ReadUInt32LittleEndian(_data.Slice(8));
        /// <summary>
        /// Bit 0 of the status word. For example, status 3 sets both this flag and the next one,
        /// and status 2 sets only the real-time one.
        /// </summary>
        public bool TrueHeaveValid => (status & 1u) != 0u;
        public bool RealTimeHeaveValid => (status & 2u) != 0u;

        internal float heave => Helpers.ReadFloatLittleEndian(_data.Slice(12));
        public Length Heave => Length.FromMetres(heave); /* metres */

        internal float heaveRms => Helpers.ReadFloatLittleEndian(_data.Slice(16));
        public Length HeaveRms => Length.FromMetres(heaveRms); /* metres */

        internal double heaveTime1 => Helpers.ReadDoubleLittleEndian(_data.Slice(20));
        internal double heaveTime2 => Helpers.ReadDoubleLittleEndian(_data.Slice(28));

        /// <summary>
        /// The two counts at offsets 36 and 40 follow the two 8-byte time values at 20 and 28.
        /// </summary>
        internal uint rejectedCount => BinaryPrimitives.ReadUInt32LittleEndian(_data.Slice(36));
        internal uint outOfRangeCount => BinaryPrimitives.ReadUInt32LittleEndian(_data.Slice(40));

        #endregion

        #region Private Members

        private ReadOnlySpan<byte> _data;

        #endregion
    }
}

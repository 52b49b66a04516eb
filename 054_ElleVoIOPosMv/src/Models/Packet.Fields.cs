using System;
using System.Buffers.Binary;

namespace ElleVo.IO.PosMv.Models
{
    public readonly ref partial struct Packet
    {
        /// <summary>
        /// The group id is the little-endian ushort at offset 4, after the "$GRP" start marker.
        /// </summary>
        public ushort GroupID => BinaryPrimitives.ReadUInt16LittleEndian(_data.Slice(4));

        /// <summary>
        /// The byte count at offset 6 counts every byte after it: the time/distance block, the
        /// group fields, the pad, the checksum and the "$#" end marker.
        /// </summary>
        public ushort ByteCount => BinaryPrimitives.ReadUInt16LittleEndian(_data.Slice(6));

        /// <summary>
        /// The group fields (and pad) between the time/distance block and the checksum; a record
        /// shorter than its byte count says makes the slice throw.
        /// </summary>
        public ReadOnlySpan<byte> Payload => _data.Slice(SizeOfHeader, PayloadLength);
    }
}

using System;

namespace ElleVo.IO.Kongsberg.Kmall.Protocol.Kmall {
    /// <summary>
    /// The bytes of one received KMALL datagram, handed to a KMALL decode strategy.
    /// </summary>
    public sealed class KmallPacketMemory {
        public KmallPacketMemory(ArraySegment<byte> data) {
            Data = data;
        }

        public ArraySegment<byte> Data { get; }
    }
}
